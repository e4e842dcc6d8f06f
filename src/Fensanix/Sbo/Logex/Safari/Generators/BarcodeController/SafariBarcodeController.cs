/*
 * Turns a scanned string into a BarcodeContainer, acting as an IBarcodeController backed by the
 * provider's connection. Both public entry points call ParseBarcode and differ only in what
 * happens to a value without a '|'. GetSerialNumber stores such a value as the serial number,
 * while GetScannedData hands it to GS1BarcodeController. A value with a '|' is split, and its
 * first part picks the inner-box layout (7 parts) or the outer-box layout (18 parts). The fields
 * are then copied into the container by fixed positions, and the outer-box weights are parsed with
 * a culture that uses '.' as the decimal sign.
 */
using System;
using System.Globalization;
using System.Reflection;
using Fensanix.Foundation.Barcode;
using Fensanix.Foundation.Data.Sbo.Generators.BarcodeController;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.GS1;

namespace Fensanix.Sbo.Logex.Safari.Generators.BarcodeController
{
    public class SafariBarcodeController : SboProvider, IBarcodeController
    {
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static class IDs
        {
            /// <summary>
            /// Code under which the install tool stores this controller as an extension.
            /// </summary>
            public const string ExtCode = "SAFBCC";
        }

        private static class Definitions
        {
            public const char BARCODE_SPLITTER = '|';


            public const string INNER_BOX_BARCODE_IDENTIFIER = "^3";
            /// <summary>
            /// The count includes the identifier at index 0; parts 5 and 6 must be present but are
            /// not read.
            /// </summary>
            public const int INNER_BOX_BARCODE_LENGTH = 7;

            public const int INNER_BOX_BARCODE_ITEMCODE_INDEX = 1;
            public const int INNER_BOX_BARCODE_INNER_PACK_INDEX = 2;
            public const int INNER_BOX_BARCODE_PRODUCTION_DATE_INDEX = 3;
            public const int INNER_BOX_BARCODE_BATCH_INDEX = 4;

            public const string OUTER_BOX_BARCODE_IDENTIFIER = "^1";
            /// <summary>
            /// Only indices 1 to 5, 7 and 8 are read; index 6 and indices 9 to 17 only count toward
            /// the required length.
            /// </summary>
            public const int OUTER_BOX_BARCODE_LENGTH = 18;

            public const int OUTER_BOX_BARCODE_ITEMCODE_INDEX = 1;
            public const int OUTER_BOX_BARCODE_OUTER_PACK_INDEX = 2;
            public const int OUTER_BOX_BARCODE_INNER_PACK_INDEX = 3;
            public const int OUTER_BOX_BARCODE_PRODUCTION_DATE_INDEX = 4;
            public const int OUTER_BOX_BARCODE_BATCH_INDEX = 5;
            public const int OUTER_BOX_BARCODE_GROSS_WEIGHT_INDEX = 7;
            public const int OUTER_BOX_BARCODE_NET_WEIGHT_INDEX = 8;
        }

        public SafariBarcodeController()
        {
        }

        public System.Collections.Generic.Dictionary<string, Foundation.Data.Sbo.BusinessObjects.PmxParameterValue> Parameters { get; set; }

        /// <summary>
        /// A value without a delimiter is stored as-is in SerialNumber, and the GS1 parser is never
        /// used.
        /// </summary>
        public BarcodeContainer GetSerialNumber(string scannedValue, BarcodeContainer barcodeContainer)
        {
            return ParseBarcode(scannedValue, barcodeContainer, true, false);
        }

        /// <summary>
        /// A value without a delimiter goes to the GS1 parser, with forceGS1_128 passed through.
        /// </summary>
        public BarcodeContainer GetScannedData(string scannedValue, bool forceGS1_128, BarcodeContainer barcodeContainer)
        {
            return ParseBarcode(scannedValue, barcodeContainer, false, forceGS1_128);
        }

        /// <summary>
        /// A null container, or a container without GS1 data, is created on demand. A null or empty
        /// scan returns the container without changing it.
        /// </summary>
        private BarcodeContainer ParseBarcode(string scannedValue, BarcodeContainer barcodeContainer, bool isForSerial, bool forceGS1_128)
        {
            if (barcodeContainer == null)
                barcodeContainer = new BarcodeContainer();
            if (barcodeContainer.GS1DataObject == null)
                barcodeContainer.GS1DataObject = new GS1Data();

            if (!String.IsNullOrEmpty(scannedValue))
            {
                // Having more than one part means at least one '|' is present. For example, "ABC"
                // gives one part and skips this branch, while "|" gives two empty parts and ends
                // in the format exception below.
                if (scannedValue.Split(Definitions.BARCODE_SPLITTER).Length > 1)
                {
                    string[] parts = scannedValue.Split(Definitions.BARCODE_SPLITTER);

                    if (parts[0] == Definitions.INNER_BOX_BARCODE_IDENTIFIER)
                    {
                        if (parts.Length != Definitions.INNER_BOX_BARCODE_LENGTH)
                        {
                            throw new Exception(String.Format("Barcode not in correct format. Expected number of item = {0} and actual number of items = {1}",
                                                                        Definitions.INNER_BOX_BARCODE_LENGTH, parts.Length));
                        }
                        // ItemCode and FreeBarcode both take the same part.
                        barcodeContainer.ItemCode = parts[Definitions.INNER_BOX_BARCODE_ITEMCODE_INDEX];
                        barcodeContainer.FreeBarcode = parts[Definitions.INNER_BOX_BARCODE_ITEMCODE_INDEX];
                        barcodeContainer.GS1DataObject.LotNumber = parts[Definitions.INNER_BOX_BARCODE_BATCH_INDEX];

                        // For example, "^3|ITEM|12|P|LOT|a|b" gives ItemCode "ITEM", Info2 "12",
                        // Info1 "P" and LotNumber "LOT".
                        barcodeContainer.GS1DataObject.CompanyInternalInformation1 = parts[Definitions.INNER_BOX_BARCODE_PRODUCTION_DATE_INDEX];
                        barcodeContainer.GS1DataObject.CompanyInternalInformation2 = parts[Definitions.INNER_BOX_BARCODE_INNER_PACK_INDEX];
                    }
                    else if (parts[0] == Definitions.OUTER_BOX_BARCODE_IDENTIFIER)
                    {
                        if (parts.Length != Definitions.OUTER_BOX_BARCODE_LENGTH)
                        {
                            throw new Exception(String.Format("Barcode not in correct format. Expected number of item = {0} and actual number of items = {1}",
                                                                        Definitions.OUTER_BOX_BARCODE_LENGTH, parts.Length));
                        }
                        barcodeContainer.ItemCode = parts[Definitions.OUTER_BOX_BARCODE_ITEMCODE_INDEX];
                        barcodeContainer.FreeBarcode = parts[Definitions.OUTER_BOX_BARCODE_ITEMCODE_INDEX];
                        barcodeContainer.GS1DataObject.LotNumber = parts[Definitions.OUTER_BOX_BARCODE_BATCH_INDEX];

                        barcodeContainer.GS1DataObject.CompanyInternalInformation1 = parts[Definitions.OUTER_BOX_BARCODE_PRODUCTION_DATE_INDEX];
                        barcodeContainer.GS1DataObject.CompanyInternalInformation2 = parts[Definitions.OUTER_BOX_BARCODE_INNER_PACK_INDEX];
                        // The outer box also keeps its outer pack count in Info3, next to the
                        // inner pack count in Info2.
                        barcodeContainer.GS1DataObject.CompanyInternalInformation3 = parts[Definitions.OUTER_BOX_BARCODE_OUTER_PACK_INDEX];

                        barcodeContainer.GS1DataObject.GrossWeightPound2 = ConvertStringToDouble(parts[Definitions.OUTER_BOX_BARCODE_GROSS_WEIGHT_INDEX]);
                        barcodeContainer.GS1DataObject.NetWeightPound2 = ConvertStringToDouble(parts[Definitions.OUTER_BOX_BARCODE_NET_WEIGHT_INDEX]);
                    }
                    else
                    {
                        // A value with a delimiter but an unknown identifier is rejected and never
                        // passed on to the GS1 parser.
                        throw new Exception("Barcode not in correct format.");
                    }
                }
                else if (isForSerial)
                {
                    barcodeContainer.SerialNumber = scannedValue;
                }
                else
                {
                    // A fresh GS1 controller is made for each call and given this provider's
                    // Connection; the container it returns replaces the local one.
                    GS1BarcodeController gs1BarcodeController = new GS1BarcodeController();
                    gs1BarcodeController.Connection = Connection;
                    barcodeContainer = gs1BarcodeController.GetScannedData(scannedValue, forceGS1_128, barcodeContainer);
                }
            }

            return barcodeContainer;
        }

        private double ConvertStringToDouble(string value)
        {
            // Starts from the database culture but forces '.' as the decimal sign and an empty
            // group separator, so "12.5" gives 12.5 even when that culture uses a comma.
            CultureInfo culture = new CultureInfo(Connection.DbCultureInfo.Name);
            culture.NumberFormat.NumberDecimalSeparator = ".";
            culture.NumberFormat.NumberGroupSeparator = "";
            return Convert.ToDouble(value, culture);
        }
    }
}
