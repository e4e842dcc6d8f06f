-- The pick list lines of one wave: item, batch and quantity.
CREATE FUNCTION "PMX_SP_WaveReport_Safari"(p_wave_key integer)
RETURNS TABLE ("ItemCode" text, "BatchNumber" text, "Quantity" numeric)
LANGUAGE sql
AS $$
    SELECT item_code, batch_number, quantity
    FROM pmx_pick_list_line
    WHERE wave_key = p_wave_key
    ORDER BY item_code, batch_number;
$$;
