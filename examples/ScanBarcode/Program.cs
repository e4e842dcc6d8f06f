/*
 * Finds a registered extension by code in the company database, creates the barcode controller
 * named by its stored type, and prints what that controller reads from each remaining argument.
 * The lookup connection is closed before any value is read, and the controller gets its own
 * connection built from the same string. A value that fails prints its error, and the loop goes
 * on.
 */
using System;
using Fensanix.Foundation.Barcode;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Generators.BarcodeController;
using Fensanix.Foundation.Data.Sbo.Providers;

namespace ScanBarcode
{
    /// <summary>
    /// Does the host's part for a registered barcode controller: creates it from the extension's Type,
    /// hands it a connection and reads each value.
    /// Usage: ScanBarcode "&lt;connection string&gt;" &lt;extension code&gt; [--serial] &lt;value&gt;...
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            IBarcodeController controller;
            // This must come before the next line, which opens its connection from this source.
            PmxDbConnectionMgr.GI.SetConnectionSource(args[0]);
            using (PmxDbConnection conn = PmxDbConnectionMgr.GI.GetOpenDirectConnection())
            using (PmxExtension ext = new PmxExtensionProvider(conn).GetBO(args[1]))
            {
                // Type.GetType with throwOnError set throws when the stored name cannot be loaded,
                // so a bad registration stops the program before any value is read.
                controller = (IBarcodeController)Activator.CreateInstance(Type.GetType(ext.Type, true));
            }
            controller.Connection = new SboConnection(args[0]);

            bool serial = args.Length > 2 && args[2] == "--serial";
            // With --serial the values start after it: for the arguments "cs" SAF --serial A B,
            // only A and B are read.
            for (int i = serial ? 3 : 2; i < args.Length; i++)
            {
                try
                {
                    BarcodeContainer c = serial ? controller.GetSerialNumber(args[i], null) : controller.GetScannedData(args[i], false, null);
                    Console.WriteLine("{0}: ItemCode={1} FreeBarcode={2} SerialNumber={3} LotNumber={4} Info1={5} Info2={6} Info3={7} GrossWeight={8} NetWeight={9}",
                                      args[i], c.ItemCode, c.FreeBarcode, c.SerialNumber, c.GS1DataObject.LotNumber, c.GS1DataObject.CompanyInternalInformation1,
                                      c.GS1DataObject.CompanyInternalInformation2, c.GS1DataObject.CompanyInternalInformation3, c.GS1DataObject.GrossWeightPound2, c.GS1DataObject.NetWeightPound2);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("{0}: {1}", args[i], ex.Message);
                }
            }
        }
    }
}
