// Stand-in for the maker's label printing engine (CylaLia.LabelPrinting.API), which is outside this
// project: loads the printer driver assemblies of the Drivers folder beside the program.
using CylaLia.LabelPrinting.Drivers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace CylaLia.LabelPrinting.API
{
    public class DriverManager
    {
        public string DriversPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Drivers");

        /// <summary>A new driver from the first IDriver class of the named assembly in DriversPath.</summary>
        public IDriver GetDriverFromFilename(string fileName)
        {
            var assembly = Assembly.LoadFrom(Path.Combine(DriversPath, fileName));
            var type = assembly.GetTypes().First(t => typeof(IDriver).IsAssignableFrom(t) && !t.IsAbstract);
            return (IDriver)Activator.CreateInstance(type);
        }

        /// <summary>The driver assemblies' names, without ".dll".</summary>
        public List<string> GetDriverNames()
        {
            if (!Directory.Exists(DriversPath))
                return new List<string>();
            return Directory.GetFiles(DriversPath, "*.dll").Select(Path.GetFileNameWithoutExtension).ToList();
        }
    }
}
