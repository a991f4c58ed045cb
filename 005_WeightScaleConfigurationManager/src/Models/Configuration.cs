/*
 * Holds the saved settings: observable lists of scales and printers that the UI edits in place,
 * plus a web address that is normalised when assigned. Both lists start empty, so the add commands
 * can use them on a new instance.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace WeightScaleConfigurationManager.Models
{
    public class Configuration : INotifyPropertyChanged
    {
        public ObservableCollection<WieghtScaleModel> weightScales { get; set; } = new ObservableCollection<WieghtScaleModel>();
        public ObservableCollection<PrinterModel> Printers { get; set; } = new ObservableCollection<PrinterModel>();
        private String _webAddress;

        public String WebAddress
        {
            get { return _webAddress; }
            set
            {
                if (value != null && value.StartsWith("http", StringComparison.CurrentCultureIgnoreCase))
                    _webAddress = value;
                else
                    _webAddress = "http://" + value;

                if (value != null && !value.Replace("://", "").Contains(":"))
                    _webAddress += ":8080";

                OnPropertyChanged("WebAddress");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }



    }
}
