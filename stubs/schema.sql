-- Stand-in for the framework's tables in the company database: only those, and only the columns,
-- that the framework stand-in and the wave report read.
CREATE TABLE pmx_extension
(
    code varchar(20) PRIMARY KEY,
    name text NOT NULL,
    extension_type_code varchar(10) NOT NULL,
    type text NOT NULL
);

CREATE TABLE pmx_pick_list_line
(
    wave_key integer NOT NULL,
    item_code text NOT NULL,
    batch_number text,
    quantity numeric NOT NULL
);
