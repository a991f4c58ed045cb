/*
 * Finds weight scale plugins at run time and builds one instance per scale type found.
 * GetAllControlers asks GetWeightScaleAssembleys for every DLL in a WeightScaleLib folder.
 * GetControlers then scans each assembly for classes that derive directly from WeightScale and
 * hands each one to Initialize, which creates the instance and attaches its
 * WeightScaleInfoAttribute. Failures along this path are logged through the shared static logger
 * and skipped.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
namespace Cylalia.WeightScale
{
    using CylaLia.ProcessForce.WeightScaleBase;
    /// <summary>
    /// Retrieve neccessary instances regarding weight scale devices
    /// </summary>
    public class WeightScaleHelper
    {
        /// <summary>
        /// Get weight scale dll files from directory
        /// </summary>
        /// <returns>List of Assemblys</returns>
        public static List<Assembly> GetWeightScaleAssembleys()
        {
            // The WeightScaleLib folder is looked for first under the current working directory.
            // Only if it is missing does the code fall back to the folder of the entry assembly's
            // main module, and if that is missing too, an empty list is returned.
            string path = Environment.CurrentDirectory;
            DirectoryInfo directoryInfo = new DirectoryInfo(Path.Combine(path, "WeightScaleLib"));

            List<Assembly> assemblys = new List<Assembly>();
            if (!Directory.Exists(directoryInfo.ToString()))
            {
                path = Path.GetDirectoryName(Assembly.GetEntryAssembly().GetModules()[0].FullyQualifiedName);
                directoryInfo = new DirectoryInfo(Path.Combine(path, "WeightScaleLib"));
                if (!Directory.Exists(directoryInfo.ToString()))
                    return new List<Assembly>();
                assemblys = new List<Assembly>();
                foreach (string file in Directory.GetFiles(directoryInfo.ToString(), "*.dll"))
                    try
                    {
                        Assembly a = LoadAssembly(file);
                        if (a != null)
                            assemblys.Add(a);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(LogLevel.Error, ex.Message, ex);
                    }
            }
            else
            {
                // Each DLL is loaded separately, so a file that fails to load is logged and
                // skipped while the rest are still returned.
                foreach (string file in Directory.GetFiles(directoryInfo.ToString(), "*.dll"))
                {
                    try
                    {
                        Assembly a = LoadAssembly(file);
                        if (a != null)
                            assemblys.Add(a);
                    }
                    catch (Exception ex)
                    {
                        logger.Log(LogLevel.Error, ex.Message, ex);
                    }
                }
            }
            return assemblys;
        }

        internal static Assembly LoadAssembly(string path)
        {
            // A missing file becomes a logged FileNotFoundException, which
            // GetWeightScaleAssembleys catches before moving on to the next file.
            if (!File.Exists(path))
            {
                logger.Log(LogLevel.Error, string.Format("Load Assembly Error {0} (File Not Found)", path));
                throw new FileNotFoundException("File Not Found", path);
            }
            return Assembly.LoadFile(path);
        }

        internal static List<WeightScale> GetControlers(Assembly pluginAssembly)
        {
            List<WeightScale> result = new List<WeightScale>();
            // GetTypes throws if any type in the plugin cannot be loaded; the types that did load
            // are still used, so the other scales of this and every other plugin are kept.
            Type[] types;
            try
            {
                types = pluginAssembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                logger.Log(LogLevel.Error, string.Format("Some types of {0} could not be loaded", pluginAssembly.FullName), ex);
                types = ex.Types.Where(t => t != null).ToArray();
            }
            // Only direct subclasses match: a class deriving from another WeightScale subclass has
            // a different BaseType and is passed over.
            foreach (Type item in types.Where(p => p.IsClass && p.BaseType.IsEquivalentTo(typeof(WeightScale))))
            {
                result.Add(Initialize(item));
            }
            return result;
        }

        public static WeightScale Initialize(Type item)
        {
            // The attribute is searched with inherit set to true, so one declared on a base class
            // also counts; types without it are not constructed.
            object[] attributes = item.GetCustomAttributes(typeof(WeightScaleInfoAttribute), true);
            if ((attributes == null) || (attributes.Length == 0))
                return null;
            // Only a public parameterless constructor is looked up. If there is none,
            // constructorInfo is null, Invoke fails inside the try, the failure is logged and null
            // is returned.
            var constructorInfo = item.GetConstructor(new Type[] { });
            try
            {
                WeightScale weightScale = (WeightScale)constructorInfo.Invoke(new object[] { });
                // When several attributes are present, the first one returned is used, and each
                // instance gets a fresh WeightScaleInfo.
                weightScale.WeightScaleInfoAttribute = attributes[0] as WeightScaleInfoAttribute;
                weightScale.WeightScaleInfo = new WeightScaleInfo();

                return weightScale;
            }
            catch (Exception ex)
            {
                logger.Log(LogLevel.Error, string.Format("Custom Constructor for Type {0} failed ", item.FullName), ex);
            }
            return null;
        }

        public static List<WeightScale> GetAllControlers()
        {
            // Any exception during scanning drops everything collected so far, and the caller gets
            // an empty list instead of the exception.
            try
            {
                List<WeightScale> result = new List<WeightScale>();
                List<Assembly> loadedAssembly = GetWeightScaleAssembleys();
                foreach (Assembly pluginAssembly in loadedAssembly)
                {
                    result.AddRange(GetControlers(pluginAssembly));
                }
                return result;
            }
            catch (Exception ex)
            {
                logger.Log(LogLevel.Error, "Get All Controlers Failse ", ex);

                return new List<WeightScale>();
            }
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
