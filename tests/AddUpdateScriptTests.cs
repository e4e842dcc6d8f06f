/*
 * Runs the install tool's entry point in-process against the local safari database and checks what
 * it did with direct SQL. The first test runs the install twice. It shows the extension row is
 * added, then updated in place, and that the installed wave report returns the lines for one key.
 * The second test shows a missing database is logged as an error while the entry point still
 * returns.
 */
using System;
using System.IO;
using System.Reflection;
using Fensanix.Sbo.Logex.Safari.Generators.BarcodeController;
using Npgsql;
using Xunit;

namespace Safari.Tests
{
    /// <summary>
    /// Runs the install tool against the database that stubs/db.sh makes.
    /// </summary>
    public class AddUpdateScriptTests
    {
        private const string CONNECTION_STRING = "Server=localhost;CompanyDB=safari;DbUserName=postgres;DbPassword=postgres;DBCultureInfo=en-US";

        private static string RunMain(string connectionString)
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                // The argument array is wrapped in an object[] so the whole string[] becomes
                // Main's single parameter.
                Assembly.Load("AddUpdateScript").EntryPoint.Invoke(null, new object[] { new[] { connectionString } });
            }
            finally
            {
                // This runs in finally, so a throwing entry point does not leave later output
                // captured.
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static object Sql(string sql, params object[] values)
        {
            using (NpgsqlConnection connection = new NpgsqlConnection("Host=localhost;Database=safari;Username=postgres;Password=postgres"))
            using (NpgsqlCommand command = new NpgsqlCommand(sql, connection))
            {
                connection.Open();
                foreach (object value in values)
                    command.Parameters.Add(new NpgsqlParameter { Value = value });
                return command.ExecuteScalar();
            }
        }

        [Fact]
        public void InstallsTheReportAndAddsThenUpdatesTheExtension()
        {
            string code = SafariBarcodeController.IDs.ExtCode;
            Sql("DELETE FROM pmx_extension WHERE code = $1", code);

            Assert.EndsWith("Done ..." + Environment.NewLine, RunMain(CONNECTION_STRING));
            Assert.Equal(typeof(SafariBarcodeController), Type.GetType((string)Sql("SELECT type FROM pmx_extension WHERE code = $1", code)));

            Sql("UPDATE pmx_extension SET name = $1 WHERE code = $2", "renamed", code);
            Assert.EndsWith("Done ..." + Environment.NewLine, RunMain(CONNECTION_STRING));
            // string_agg over the code's rows gives exactly this name only when one row exists, so
            // a second insert would show as two names joined by ';'.
            Assert.Equal("IBarcodeController - Safari", Sql("SELECT string_agg(name, ';') FROM pmx_extension WHERE code = $1", code));

            Sql("DELETE FROM pmx_pick_list_line");
            Sql("INSERT INTO pmx_pick_list_line VALUES ($1, $2, $3, $4), ($5, $6, $7, $8)", 7, "ITEM1", "LOT1", 2m, 8, "ITEM2", "LOT2", 3m);
            // Of the two lines only key 8 is reported: ITEM2, LOT2 and quantity 3, joined by
            // spaces.
            Assert.Equal("ITEM2 LOT2 3", Sql("SELECT string_agg(concat_ws(' ', \"ItemCode\", \"BatchNumber\", \"Quantity\"), ';') FROM \"PMX_SP_WaveReport_Safari\"($1)", 8));
        }

        [Fact]
        public void FailureIsLoggedAndMainReturns()
        {
            string output = RunMain("Server=localhost;CompanyDB=missing;DbUserName=postgres;DbPassword=postgres");
            Assert.Contains("ERROR AddUpdateScript.Program", output);
            Assert.Contains("database \"missing\" does not exist", output);
        }
    }
}
