/*
 * Installs one stored procedure and registers the Safari barcode controller as an extension,
 * working against the database given by the connection settings. Main takes an optional connection
 * string from the first argument, turns on console logging and runs Execute. Execute works in two
 * transaction scopes, one after the other. The first opens an SboConnection, reads an embedded SQL
 * script, preprocesses it and applies it as a stored procedure. The second points the shared
 * connection manager at the same settings and inserts or updates the extension record.
 */
using System;
using System.Data.SqlClient;
using System.Reflection;
using System.Transactions;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Foundation.Data.Sbo.BusinessObjects;
using Fensanix.Foundation.Data.Sbo.Providers;
using Fensanix.Foundation.Diagnostics;
using Fensanix.Foundation.Reflection;
using Fensanix.Foundation.Resources;
using Fensanix.Sbo.Logex.Data;
using Fensanix.Sbo.Logex.Data.BusinessObjects;
using Fensanix.Sbo.Logex.Data.Providers;
using Fensanix.Sbo.Logex.Safari.Generators.BarcodeController;

namespace AddUpdateScript
{
    class Program
    {
        /// <summary>
        /// Default settings, used only when no argument is given; the field is static and writable
        /// so Main can replace it before Execute reads it.
        /// </summary>
        private static string CONNECTION_STRING = "Server=dev-sql.example;CompanyDB=SBODemo_US_53;ExtraDb=PMX_SBODemo_US_53;UseTrusted=False;DbUserName=sa;DbPassword=<DB_PASSWORD>;UserName=manager;Password=<PASSWORD>;Pooling=True;MinPoolSize=2;MaxPoolSize=10;ServerType=MSSQL2008;DBCultureInfo=en-US;LicenseServer=localhost:30000";
        private static readonly ILog s_log = LogProvider.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        static void Main(string[] args)
        {
            // Only args[0] is read; the whole string replaces the default, and any further
            // arguments are ignored.
            if (args.Length > 0)
                CONNECTION_STRING = args[0];

            try
            {
                LogProvider.SetConsoleAppender("WARN");
                Execute();
            }
            catch (Exception ex)
            {
                // Exceptions are logged and not rethrown, so a failed run still leaves Main
                // normally.
                s_log.Error("", ex);
            }

            // The pause only happens under a debugger, so unattended runs end without waiting for
            // input.
            if (System.Diagnostics.Debugger.IsAttached)
            {
                Console.WriteLine("Press <Enter>");
                Console.ReadLine();
            }
        }

        private static void Execute()
        {
            // Each scope commits on its own, so a failure in the extension step does not undo a
            // stored procedure that was already applied.
            using (TransactionScope ts = PmxDbConnection.GetNewTransactionScope())
            {
                using (var sboConn = new SboConnection(CONNECTION_STRING))
                {                    
                    sboConn.Open();
                    Console.WriteLine("Connection is open to database");
                    Console.WriteLine("Add SP ");

                    var pmxDbVersionUpdaterProvider = new PmxDbVersionUpdaterProvider(sboConn);
                    // The script is an embedded resource of the assembly that holds SboCommands,
                    // addressed by its full manifest name, and is passed through
                    // PreprocessSqlScript before it is used.
                    var sp = pmxDbVersionUpdaterProvider.PreprocessSqlScript(ResourceHelper.ReadResourceContentAsString(typeof(Fensanix.Sbo.Logex.Safari.SboCommands).Assembly, "Fensanix.Sbo.Logex.Safari.Scripts.StoredProcedures.PMX_SP_WaveReport_Safari.sql"));
                    sboConn.DbTool.CreateUpdateStoredProc("PMX_SP_WaveReport_Safari", sp);
                }
                // Without Complete, disposing the scope rolls the work back; here it runs after
                // the connection has been disposed.
                ts.Complete();
            }

            using (TransactionScope ts = PmxDbConnection.GetNewTransactionScope())
            {
                // The shared manager instance GI is given the connection string before a direct
                // connection is requested from it.
                PmxDbConnectionMgr.GI.SetConnectionSource(CONNECTION_STRING);
                using (PmxDbConnection conn = PmxDbConnectionMgr.GI.GetOpenDirectConnection())
                {
                    Console.WriteLine("Extensions");
                    // Registers SafariBarcodeController under its own ExtCode with extension type
                    // code "IBC", so running the tool again updates the same row.
                    AddUpdateExtension(SafariBarcodeController.IDs.ExtCode, "IBarcodeController - Safari", typeof(SafariBarcodeController), "IBC", conn);

                    ts.Complete();
                }
            }

            Console.WriteLine("Done ...");
        }

        /// <summary>
        /// Upserts an extension by code: GetBO looks for an existing record, and if it finds none
        /// GetNewBO creates one and only that new record gets the code. Name, type code and the
        /// type string are then overwritten in both cases before AddBO or UpdateBO saves the
        /// record. The finally block disposes the business object whether saving succeeded or
        /// threw.
        /// </summary>
        private static void AddUpdateExtension(string code, string name, Type type, string extensionTypeCode, PmxDbConnection conn)
        {
            PmxExtensionProvider provider = new PmxExtensionProvider(conn);
            PmxExtension ext = null;
            try
            {
                bool newExtension = false;
                ext = provider.GetBO(code);
                if (ext == null)
                {
                    newExtension = true;
                    ext = provider.GetNewBO();
                    ext.Code = code;
                }

                ext.Name = name;
                ext.ExtensionTypeCode = extensionTypeCode;
                // Stored as the type-plus-assembly string built by ReflectionHelper, not as the
                // Type itself.
                ext.Type = ReflectionHelper.GetTypeAndAssemblyName(type);

                if (newExtension)
                {
                    provider.AddBO(ext);
                }
                else
                {
                    provider.UpdateBO(ext, false, false);
                }
            }
            finally
            {
                if (ext != null)
                    ext.Dispose();
            }
        }

        /// <summary>
        /// Looks up a workflow by name. If there is none, a new script with that name is added. If
        /// it exists with ObjType "PMX_WFSC", its script is loaded by InternalKey. Any other
        /// ObjType leaves script null, so the method does nothing for that name.
        /// </summary>
        private static void AddUpdateWorkflowScript(String executionType, String name, String sourceFilePath, PmxDbConnectionSql sqlConn)
        {
            PmxWorkflowProvider wfProvider = new PmxWorkflowProvider(sqlConn);
            PmxWorkflow wf = wfProvider.GetWorkflowByName(name);
            PmxWorkflowScriptProvider scProvider = new PmxWorkflowScriptProvider(sqlConn);
            PmxWorkflowScript script = null;

            if (wf == null)
            {
                script = scProvider.GetNewBO();
                script.Name = name;
                scProvider.AddBO(script);
            }
            else if (wf.ObjType == "PMX_WFSC")
            {
                script = scProvider.GetBO(wf.InternalKey);
            }

            if (script != null)
            {
                script.ExecutionType = executionType;
                // The execution type is set first so that it is in place when the script is
                // updated from the file and compiled.
                scProvider.UpdateSourceFromFileAndCompile(script, sourceFilePath, sqlConn);
            }
        }

        /// <summary>
        /// Builds the resource name by appending the argument to the Tables prefix, e.g. "X.sql"
        /// gives "Fensanix.Sbo.Logex.Safari.Scripts.Tables.X.sql".
        /// </summary>
        private static void RunTableSqlScript(string tableScript, PmxDbConnection conn)
        {
            string tableString = ResourceHelper.ReadResourceContentAsString(Assembly.GetAssembly(typeof(Fensanix.Sbo.Logex.Safari.SboCommands)), "Fensanix.Sbo.Logex.Safari.Scripts.Tables." + tableScript);
            Fensanix.Foundation.Data.Sbo.Utilities.SboRecordsetHelper.RunSqlScript(s_log, tableString, conn);
        }

        private static void AddUpdateUserFieldsNotInTransaction(SboConnection conn, params Type[] types)
        {
            // User field changes can't be done in the SAP transaction.
            SboUserFieldMDProvider provider = new SboUserFieldMDProvider(conn);
            try
            {
                // All types are passed in a single call.
                provider.AddUpdateUserFields(types);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same lookup as RunTableSqlScript but under the StoredProcedures prefix, e.g. "Y.sql"
        /// gives "Fensanix.Sbo.Logex.Safari.Scripts.StoredProcedures.Y.sql".
        /// </summary>
        private static void RunStoredProcedureSqlScript(string spScript, PmxDbConnection conn)
        {
            string spString = ResourceHelper.ReadResourceContentAsString(Assembly.GetAssembly(typeof(Fensanix.Sbo.Logex.Safari.SboCommands)), "Fensanix.Sbo.Logex.Safari.Scripts.StoredProcedures." + spScript);
            Fensanix.Foundation.Data.Sbo.Utilities.SboRecordsetHelper.RunSqlScript(s_log, spString, conn);
        }
    }
}
