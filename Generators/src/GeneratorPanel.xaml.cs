/*
 * Runs one simulated signal source in the window. On each tick the send timer builds a data pack,
 * taken from MockDataMaker or from the typed fields. It then delivers the pack in one of two ways:
 * it serializes it to a .dat file under CommonConstants.RootDir, or it calls the signal service
 * over a basic HTTP channel. A separate one-second timer polls the same directory for this panel's
 * alert file and shows the alert while it is under about a minute old. Call SetChannel and
 * CreateTimers before the period buttons or the first tick, because both read what those two set.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using DPackLib;

namespace Generators
{
    /// <summary>
    /// Логика взаимодействия для GeneratorPanel.xaml
    /// </summary>
    public partial class GeneratorPanel : UserControl
    {
        /// <summary>
        /// Milliseconds added or removed by the period buttons, the same unit MainWindow uses for
        /// the random starting periods.
        /// </summary>
        private const int incrStep = 25;
        public string PanelName { get; set; }
        private DispatcherTimer dispatcherTimer;
        private DispatcherTimer indicatorTimer;
        private DispatcherTimer alertTimer;
        private int period { get; set; }
        private bool UseWcf { get; set; }
        private bool isStarted { get; set; }
        private BinSerializer serializer { get; set; }
        /// <summary>
        /// Built on the first WCF send and reused after that. Each send opens its own channel from
        /// it.
        /// </summary>
        private ChannelFactory<WcfSignalService.ISignalService> serviceFactory;
        public GeneratorPanel()
        {
            InitializeComponent();
        }
        public void SetChannel(bool useWcf)
        {
            this.UseWcf = useWcf;
        }

        private void GeneratorPanel_OnLoaded(object sender, RoutedEventArgs e)
        {
            this.DescriptionTxt.Text = this.PanelName;
            // ReadAlertData uses this instance, so alerts can only be read once the panel has
            // loaded.
            this.serializer = new BinSerializer();
        }
        /// <summary>
        /// Takes the send period in milliseconds and starts sending at once. The indicator timer is
        /// only prepared here, and each send tick starts it.
        /// </summary>
        public void CreateTimers(int sendPeriod)
        {
            this.period = sendPeriod;
            PeriodTxt.Text = this.period.ToString();

            this.dispatcherTimer = new DispatcherTimer();
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(this.period);
            dispatcherTimer.Tick += Timer_Tick;
            dispatcherTimer.Start();
            this.isStarted = true;

            this.indicatorTimer = new DispatcherTimer();
            indicatorTimer.Interval = TimeSpan.FromMilliseconds(50);
            indicatorTimer.Tick += Indicator_Tick;

            this.alertTimer = new DispatcherTimer();
            alertTimer.Interval = TimeSpan.FromSeconds(1);
            this.alertTimer.Tick += AlertTimer_Tick;
            this.alertTimer.Start();

        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // Flashes the indicator: it turns orange-red here, and Indicator_Tick turns it back 50
            // ms later.
            this.Indicator.Background = Brushes.OrangeRed;
            this.indicatorTimer.Start();
            // Timer sends always use mock data. Only BtSend_Click sends typed values.
            if (this.UseWcf)
            {
                this.SendDataWcf(true);
            }
            else
            {
                this.SendDataLocal(true);
            }
        }

        private void AlertTimer_Tick(object sender, EventArgs e)
        {
            if(!Directory.Exists(CommonConstants.RootDir)) return;
            var files = Directory.GetFiles(CommonConstants.RootDir);
            foreach (var path in files)
            {
                var name = Path.GetFileName(path);
                // Only this panel's alert file is read, for example "2-Speed_rt.dat" for the panel
                // "2-Speed".
                if (name == $"{this.PanelName}_rt.dat")
                {
                    ReadAlertData(path);
                }
            }
        }

        void SendDataLocal(bool isMock)
        {
            var pack = this.PrepareDataPack(isMock);
            var serializer = new BinSerializer();
            // The name comes from the description text, which OnLoaded sets to PanelName, for
            // example "1-Speed.dat".
            var fileName = Path.Combine(CommonConstants.RootDir, this.DescriptionTxt.Text + ".dat");
            serializer.SerializeData(pack, fileName);
        }
        void SendDataWcf(bool isMock)
        {
            var pack = this.PrepareDataPack(isMock);
            if (this.serviceFactory == null)
            {
                // The endpoint comes from the ServiceAddress setting, which defaults to a
                // localhost address.
                this.serviceFactory = new ChannelFactory<WcfSignalService.ISignalService>(new BasicHttpBinding(), Properties.Settings.Default.ServiceAddress);
            }
            var service = this.serviceFactory.CreateChannel();
            try
            {
                // The largest limit leaves the number of packs kept per line to the service's SetDbLimit.
                service.AddData(new WcfSignalService.DataPack
                {
                    Message = pack.Message,
                    PackDescription = pack.PackDescription,
                    IsReturned = pack.IsReturned,
                    Data = pack.Data,
                    DateTimeTicks = pack.DateTimeTicks
                }, int.MaxValue);
                ((IClientChannel)service).Close();
            }
            catch
            {
                // A failed call is dropped, as a failed file write is.
                ((IClientChannel)service).Abort();
            }
        }

        DataPack PrepareDataPack(bool isMock)
        {
            if (isMock)
            {
                var pack = new MockDataMaker().CreateMockDataPack(this.PanelName);
                this.MessageTxt.Text = pack.Message;
                // Mock values are shown rounded to one decimal.
                this.DataTxt.Text = pack.Data.ToString("0.0");
                return pack;
            }
            else
            {
                var pack = new DataPack();
                pack.PackDescription = this.PanelName;
                pack.Data = Convert.ToDouble(this.DataTxt.Text);
                pack.Message = this.MessageTxt.Text;
                pack.DateTimeTicks = DateTime.Now.Ticks;
                pack.IsReturned = false;
                // Writing the values back shows the sent number with one decimal, so a typed
                // 3.14159 is displayed as 3.1.
                this.MessageTxt.Text = pack.Message;
                this.DataTxt.Text = pack.Data.ToString("0.0");
                return pack;
            }
        }
        void Indicator_Tick(object sender, EventArgs e)
        {
            this.Indicator.Background = Brushes.DarkSlateGray;
            indicatorTimer.Stop();
        }

        void ReadAlertData(string path)
        {
           if(!File.Exists(path)) return;
           var alert = this.serializer.DeSerializeData(path);
           if(alert == null) return;
           // The age is truncated to whole seconds. An alert stamped 59.7 s ago gives 59 and is
           // cleared; one stamped 58.9 s ago gives 58 and is still shown.
           int sec = (int)new TimeSpan(DateTime.Now.Ticks-alert.DateTimeTicks).TotalSeconds;
           if (sec > 58)
           {
               try
               {
                   // A failed delete is ignored. The file stays, so the next alert tick reads it
                   // and clears the text again.
                   File.Delete(path);
               }
               catch
               {
               }

               this.AlertTxt.Text = "";
               this.AlertTxt.Visibility = Visibility.Collapsed;
               // The panel is 50 high without an alert and 80 with one, which leaves room for the
               // alert line.
               base.Height = 50;
           }
           else
           {
               // Seconds is only the seconds part of the age. It equals the total age here because
               // the age is under 59 s, so a 30 s old alert ends in "-30 sec ago".
               this.AlertTxt.Text = $"{alert.Message}-{new TimeSpan(DateTime.Now.Ticks - alert.DateTimeTicks).Seconds} sec ago";
               this.AlertTxt.Visibility = Visibility.Visible;
               base.Height = 80;
           }

        }


        private void PlusPeriod_Click(object sender, RoutedEventArgs e)
        {
            this.period += incrStep;
            this.PeriodTxt.Text = this.period.ToString();
            // dispatcherTimer must already exist, so CreateTimers has to have run before either
            // period button is used.
            this.dispatcherTimer.Interval = TimeSpan.FromMilliseconds(this.period);
        }

        private void MinusPeriod_Click(object sender, RoutedEventArgs e)
        {
            // The guard keeps the period from dropping below one step: 50 goes to 25, and a click
            // at 25 leaves it at 25.
            if (this.period > incrStep)
            {
                this.period -= incrStep;
            }
            this.PeriodTxt.Text = this.period.ToString();
            this.dispatcherTimer.Interval = TimeSpan.FromMilliseconds(this.period);
        }

        private void BtSend_Click(object sender, RoutedEventArgs e)
        {
            // With random mode on, the first click only switches to manual and stops the timer.
            // Later clicks send the typed values; a value that is not a number sends nothing.
            if (this.RandomCheck.IsChecked != true)
            {
                if (!double.TryParse(this.DataTxt.Text, out _))
                {
                    return;
                }
                if (this.UseWcf)
                {
                    this.SendDataWcf(false);
                }
                else
                {
                    this.SendDataLocal(false);
                }
            }
            else
            {
                this.RandomCheck.IsChecked = false;
                this.dispatcherTimer.Stop();
            }
        }

        private void RandomCheck_OnChecked(object sender, RoutedEventArgs e)
        {
            // The null-conditional lets these handlers run before CreateTimers has made the timer.
            // Checking the box resumes the random sends at the current period.
            this.dispatcherTimer?.Start();
        }

        private void RandomCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            this.dispatcherTimer?.Stop();
        }
    }


}
