/*
 * Exercises the Safari barcode controller without opening a database, since its connection only
 * supplies the culture. The cases show '|'-separated labels whose first field picks the layout:
 * "^3" with 7 fields or "^1" with 18. Wrong counts and unknown layouts are rejected. Plain values
 * pass through as serial number, free barcode or GS1 data.
 */
using System;
using Fensanix.Foundation.Barcode;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Sbo.Logex.Safari.Generators.BarcodeController;
using Xunit;

namespace Safari.Tests
{
    public class SafariBarcodeControllerTests
    {
        private const string OUTER_LABEL = "^1|ITEM1|4|12|20261201|LOT7|x|12.5|11.25|a|b|c|d|e|f|g|h|i";

        /// <summary>
        /// The database culture's decimal separator is ',', yet weights are read with '.'.
        /// </summary>
        private readonly SafariBarcodeController m_controller = new SafariBarcodeController { Connection = new SboConnection("DBCultureInfo=de-DE") };

        [Fact]
        public void LabelsAreReadIntoTheContainer()
        {
            // Counting "^3" as field 0, ITEM1 fills both item code and free barcode, field 3
            // (20261201) becomes Info1, field 2 (12) Info2 and field 4 the lot.
            BarcodeContainer inner = m_controller.GetScannedData("^3|ITEM1|12|20261201|LOT7|A|B", false, null);
            Assert.Equal(new[] { "ITEM1", "ITEM1", "LOT7", "20261201", "12" },
                         new[] { inner.ItemCode, inner.FreeBarcode, inner.GS1DataObject.LotNumber, inner.GS1DataObject.CompanyInternalInformation1, inner.GS1DataObject.CompanyInternalInformation2 });

            // The container passed in has no GS1DataObject, yet the result has one; here 4 goes to
            // Info3 and the weights sit at fields 7 and 8.
            BarcodeContainer outer = m_controller.GetScannedData(OUTER_LABEL, false, new BarcodeContainer());
            Assert.Equal(new[] { "ITEM1", "ITEM1", "LOT7", "20261201", "12", "4" },
                         new[] { outer.ItemCode, outer.FreeBarcode, outer.GS1DataObject.LotNumber, outer.GS1DataObject.CompanyInternalInformation1,
                                 outer.GS1DataObject.CompanyInternalInformation2, outer.GS1DataObject.CompanyInternalInformation3 });
            Assert.Equal(12.5, outer.GS1DataObject.GrossWeightPound2);
            Assert.Equal(11.25, outer.GS1DataObject.NetWeightPound2);
        }

        /// <summary>
        /// ',' groups thousands in en-US, but grouping is not read.
        /// </summary>
        [Fact]
        public void GroupedWeightIsRejected()
        {
            SafariBarcodeController controller = new SafariBarcodeController { Connection = new SboConnection("DBCultureInfo=en-US") };
            // Only the gross weight changes, so the label keeps 18 fields and the failure comes
            // from the number, not the count.
            Assert.Throws<FormatException>(() => controller.GetScannedData(OUTER_LABEL.Replace("12.5", "1,250"), false, null));
        }

        [Theory]
        [InlineData("^3|ITEM1|LOT7", "Barcode not in correct format. Expected number of item = 7 and actual number of items = 3")]
        [InlineData("^1|ITEM1", "Barcode not in correct format. Expected number of item = 18 and actual number of items = 2")]
        [InlineData("^9|ITEM1", "Barcode not in correct format.")]
        public void MalformedLabelIsRejected(string value, string message)
        {
            // Assert.Throws<Exception> matches the exact type, so the controller must throw
            // Exception itself, not a subclass.
            Assert.Equal(message, Assert.Throws<Exception>(() => m_controller.GetScannedData(value, false, null)).Message);
        }

        [Fact]
        public void PlainValueIsSerialNumberOrHandedToTheGS1Reader()
        {
            Assert.Equal("SN123", m_controller.GetSerialNumber("SN123", null).SerialNumber);
            Assert.Equal("PALLET42", m_controller.GetScannedData("PALLET42", false, null).FreeBarcode);
            // With forceGS1_128 set, 10LOT8 is read as application identifier 10 with value LOT8,
            // as GS1BarcodeController reads it.
            Assert.Equal("LOT8", m_controller.GetScannedData("10LOT8", true, null).GS1DataObject.LotNumber);
        }

        [Fact]
        public void EmptyValueLeavesANewContainer()
        {
            // Unlike PALLET42, the empty value is not stored as the free barcode.
            BarcodeContainer container = m_controller.GetScannedData("", false, null);
            Assert.NotNull(container.GS1DataObject);
            Assert.Null(container.ItemCode);
            Assert.Null(container.FreeBarcode);
        }
    }
}
