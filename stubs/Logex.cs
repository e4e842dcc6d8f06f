// Stand-in for the warehouse framework's workflow and database-version providers. The workflow
// members throw: this stand-in lacks that part of the framework.
using System;
using Fensanix.Foundation.Data.Sbo;
using Fensanix.Sbo.Logex.Data.BusinessObjects;

namespace Fensanix.Sbo.Logex.Data.BusinessObjects
{
    public class PmxWorkflow
    {
        public string ObjType { get; set; }
        public int InternalKey { get; set; }
    }

    public class PmxWorkflowScript
    {
        public string Name { get; set; }
        public string ExecutionType { get; set; }
    }
}

namespace Fensanix.Sbo.Logex.Data.Providers
{
    public class PmxDbVersionUpdaterProvider
    {
        public PmxDbVersionUpdaterProvider(SboConnection connection)
        {
        }

        /// <summary>
        /// The company database here needs no preprocessing: the script is returned as it is.
        /// </summary>
        public string PreprocessSqlScript(string script)
        {
            return script;
        }
    }

    public class PmxWorkflowProvider
    {
        internal const string NO_WORKFLOWS = "The framework stand-in has no workflows.";

        public PmxWorkflowProvider(PmxDbConnectionSql connection)
        {
        }

        public PmxWorkflow GetWorkflowByName(string name)
        {
            throw new NotSupportedException(NO_WORKFLOWS);
        }
    }

    public class PmxWorkflowScriptProvider
    {
        public PmxWorkflowScriptProvider(PmxDbConnectionSql connection)
        {
        }

        public PmxWorkflowScript GetNewBO()
        {
            throw new NotSupportedException(PmxWorkflowProvider.NO_WORKFLOWS);
        }

        public void AddBO(PmxWorkflowScript script)
        {
            throw new NotSupportedException(PmxWorkflowProvider.NO_WORKFLOWS);
        }

        public PmxWorkflowScript GetBO(int internalKey)
        {
            throw new NotSupportedException(PmxWorkflowProvider.NO_WORKFLOWS);
        }

        public void UpdateSourceFromFileAndCompile(PmxWorkflowScript script, string sourceFilePath, PmxDbConnectionSql connection)
        {
            throw new NotSupportedException(PmxWorkflowProvider.NO_WORKFLOWS);
        }
    }
}
