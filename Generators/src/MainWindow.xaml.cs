/*
 * On load, fills the window with one list entry and one generator panel per detector type. The
 * user can then add more panels of the selected type. Each new panel gets a numbered name, the
 * delivery mode from the settings and a random send period, and CreateTimers starts it before it
 * joins the stack. On closing, every .dat file in the shared data directory is deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DPackLib;

namespace Generators
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One shared generator, so successive panels draw their periods from a single sequence.
        /// </summary>
        private Random rnd = new Random();
        public MainWindow()
        {
            InitializeComponent();
        }

        private void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            foreach (var opt in CommonConstants.DetectorsTypes)
            {
                var lbItem = new ListBoxItem();
                lbItem.Foreground = Brushes.Moccasin;
                lbItem.Background = Brushes.Black;
                lbItem.Content = opt;
                this.GeneratorsList.Items.Add(lbItem);
                this.AddGenerator(opt);
            }
            if (this.GeneratorsList.Items.Count > 0)
            { 
                // Selecting the first entry gives the add button a type to use.
                GeneratorsList.SelectedIndex = 0;
            }
        }

        private void AddGenerator_OnClick(object sender, RoutedEventArgs e)
        {
            var lbItem = (ListBoxItem)this.GeneratorsList.SelectedItem;
            string valKind = (string)lbItem.Content;
            // An empty type falls back to "Speed".
            if(String.IsNullOrEmpty(valKind)) valKind = "Speed";
            this.AddGenerator(valKind);
        }

        private void AddGenerator(string genType)
        {
            // Counts the existing panels whose name contains the type. With "1-Speed" and
            // "2-Speed" present, the new panel becomes "3-Speed".
            int counter = 1;
            foreach (var child in GeneratorStack.Children)

            {
                var panel = child as GeneratorPanel;
                if (panel != null && panel.PanelName.Contains(genType))
                {
                    counter++;
                }
            }
            var generatorPanel = new GeneratorPanel();
            generatorPanel.PanelName = $"{counter}-{genType}";
            generatorPanel.Margin = new Thickness(0, 5, 0, 5);
            generatorPanel.SetChannel(Properties.Settings.Default.UseWcf);
            // Next(1,10) yields 1 to 9, so the period is 25 to 225 ms in steps of 25.
            generatorPanel.CreateTimers(rnd.Next(1,10) * 25);
            this.GeneratorStack.Children.Add(generatorPanel);
        }

        void CleanData()
        {
            if(!Directory.Exists(CommonConstants.RootDir)) return;
            // Removes both the panels' data files and any "_rt.dat" alert files.
            var files = Directory.GetFiles(CommonConstants.RootDir).Where(x => x.EndsWith(".dat"));
            foreach (var path in files)
            {
                File.Delete(path);
            }
        }

        private void MainWindow_OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            CleanData();
        }
    }
}
