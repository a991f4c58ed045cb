// Stand-in weight scale (a scale is a device): each weight written as a line into the text file that its
// "File" setting names is one reading.
using CylaLia.ProcessForce.WeightScaleBase;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace CylaLia.WeightScales.FileScale
{
    [WeightScaleInfo(ComponentUniqueIUD = "FileWeightScale", WeightScaleComponentFullName = "File weight scale")]
    public class FileWeightScale : WeightScale
    {
        private readonly object readLock = new object();
        private Timer timer;
        private string file;
        private long position;

        public override CustomWeightScaleSettings GetDefaultSettings()
        {
            var settings = new CustomWeightScaleSettings();
            settings.Parameters.Add(new CustomWeightScaleSetting { Scope = SettingScope.System, Name = "File", Value = "weights.txt" });
            return settings;
        }

        /// <summary>Starts reading the file from its current end: each line written after this is one reading.</summary>
        public override void ChangeSettings(CustomWeightScaleSettings settings)
        {
            Dispose();
            file = settings.Parameters.First(p => p.Name == "File").Value;
            position = File.Exists(file) ? new FileInfo(file).Length : 0;
            timer = new Timer(_ => Read(), null, 100, 100);
        }

        private void Read()
        {
            lock (readLock)
            {
                if (!File.Exists(file))
                    return;
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (stream.Length < position)
                        position = 0;
                    stream.Position = position;
                    var text = new StreamReader(stream).ReadToEnd();
                    var lines = text.Substring(0, text.LastIndexOf('\n') + 1);
                    position += Encoding.UTF8.GetByteCount(lines);
                    foreach (var line in lines.Split('\n'))
                        if (decimal.TryParse(line.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var weight))
                            OnDataReaded(weight);
                }
            }
        }

        public override void Dispose()
        {
            timer?.Dispose();
            timer = null;
        }
    }
}
