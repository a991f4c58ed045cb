using Cylalia.WeightScale;
using System;
using System.Linq;
using System.Threading;

namespace WeightScaleExample
{
    /// <summary>
    /// Prints the weights that one scale plug-in of the WeightScaleLib folder reads:
    /// WeightScaleExample ID READINGS SECONDS [NAME=VALUE ...], where the pairs change the scale's default settings.
    /// It ends after READINGS weights or SECONDS seconds.
    /// </summary>
    static class Program
    {
        static int Main(string[] args)
        {
            var manager = new WeightScaleManager { WeightScales = WeightScaleHelper.GetAllControlers() };
            if (args.Length < 3 || !manager.IsWeightScaleExist(args[0]))
            {
                Console.Error.WriteLine("usage: WeightScaleExample ID READINGS SECONDS [NAME=VALUE ...]; scales: "
                    + string.Join(", ", manager.WeightScales.Select(s => s.WeightScaleInfoAttribute.ComponentUniqueIUD)));
                return 1;
            }
            var device = new DeviceSettings(args[0], manager.GetWeightScale(args[0]).GetDefaultSettings());
            foreach (var pair in args.Skip(3).Select(a => a.Split(new[] { '=' }, 2)))
                device.settings.Parameters.First(p => p.Name == pair[0]).Value = pair[1];

            int readings = int.Parse(args[1]), count = 0;
            var done = new ManualResetEvent(false);
            manager.AddEvent(weight =>
            {
                int n = Interlocked.Increment(ref count);
                if (n <= readings)
                    Console.WriteLine(weight);
                if (n == readings)
                    done.Set();
            });
            manager.ChangeWeightScale(device.deviceID, device.settings);
            done.WaitOne(TimeSpan.FromSeconds(int.Parse(args[2])));
            manager.SelectedWeightScale.Dispose();
            return 0;
        }
    }
}
