// Stand-in for the warehouse framework's barcode types and its GS1 reader.
using System;
using System.Collections.Generic;
using Fensanix.Foundation.Barcode;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.GS1;

namespace Fensanix.Foundation.GS1
{
    public class GS1Data
    {
        public string LotNumber { get; set; }
        public string CompanyInternalInformation1 { get; set; }
        public string CompanyInternalInformation2 { get; set; }
        public string CompanyInternalInformation3 { get; set; }
        public double GrossWeightPound2 { get; set; }
        public double NetWeightPound2 { get; set; }
    }
}

namespace Fensanix.Foundation.Barcode
{
    public class BarcodeContainer
    {
        public string ItemCode { get; set; }
        public string FreeBarcode { get; set; }
        public string SerialNumber { get; set; }
        public GS1Data GS1DataObject { get; set; }
    }
}

namespace Fensanix.Foundation.Data.Sbo.Generators.BarcodeController
{
    /// <summary>
    /// A barcode controller that the host creates from a registered extension and hands a connection.
    /// </summary>
    public interface IBarcodeController
    {
        SboConnection Connection { get; set; }
        Dictionary<string, PmxParameterValue> Parameters { get; set; }
        BarcodeContainer GetSerialNumber(string scannedValue, BarcodeContainer barcodeContainer);
        BarcodeContainer GetScannedData(string scannedValue, bool forceGS1_128, BarcodeContainer barcodeContainer);
    }

    public class GS1BarcodeController : SboProvider
    {
        private const string SYMBOLOGY_IDENTIFIER = "]C1";
        private const char GROUP_SEPARATOR = '\u001d';

        /// <summary>
        /// Reads a GS1-128 value (one that starts with "]C1", or any value when forced) as element strings,
        /// each ended by the group separator or the end; any other value becomes the free barcode.
        /// </summary>
        public BarcodeContainer GetScannedData(string scannedValue, bool forceGS1_128, BarcodeContainer barcodeContainer)
        {
            bool hasIdentifier = scannedValue.StartsWith(SYMBOLOGY_IDENTIFIER);
            if (!hasIdentifier && !forceGS1_128)
            {
                barcodeContainer.FreeBarcode = scannedValue;
                return barcodeContainer;
            }

            string data = hasIdentifier ? scannedValue.Substring(SYMBOLOGY_IDENTIFIER.Length) : scannedValue;
            foreach (string element in data.Split(GROUP_SEPARATOR, StringSplitOptions.RemoveEmptyEntries))
            {
                string value = element.Substring(2);
                switch (element.Substring(0, 2))
                {
                    case "10":
                        barcodeContainer.GS1DataObject.LotNumber = value;
                        break;
                    case "21":
                        barcodeContainer.SerialNumber = value;
                        break;
                    case "91":
                        barcodeContainer.GS1DataObject.CompanyInternalInformation1 = value;
                        break;
                    case "92":
                        barcodeContainer.GS1DataObject.CompanyInternalInformation2 = value;
                        break;
                    case "93":
                        barcodeContainer.GS1DataObject.CompanyInternalInformation3 = value;
                        break;
                    default:
                        throw new Exception("Unknown GS1 application identifier in '" + element + "'.");
                }
            }
            return barcodeContainer;
        }
    }
}
