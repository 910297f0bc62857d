using System;
using System.IO;
using System.Reflection;
using Logging.Api;
using Logging.Shared;

namespace Common.AssemblyBindingRedirect
{
    public class AssemblyBindingRedirect
    {
        /// <summary>
        /// Loads a requested assembly of any version from the program's own folder, found by its
        /// simple name. Null when that folder has no such file, so the next handler or the failure
        /// follows.
        /// </summary>
        public static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            string filePath = Path.Combine(new DirectoryOfThisModule().GetDirectoryOfThisModule(), new AssemblyName(args.Name).Name + ".dll");
            if (!File.Exists(filePath))
            {
                return null;
            }

            Logger.Debug($"<< '{args.Name}' from '{filePath}'");

            return Assembly.LoadFrom(filePath);
        }

        static readonly ILogger Logger = LoggerFactory.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
