/*
 * A WPF user control holding three point sources for a line chart; Simulation fills them from an
 * embedded comma-separated resource, turning each row into one point per source at the same x,
 * with a 50 ms pause per row.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Microsoft.Research.DynamicDataDisplay.DataSources;
using System.IO;
using System.Threading;
using System.Globalization;

namespace PowerStudio.Chart2D
{
    /// <summary>
    /// Логика взаимодействия для UcLineChart2D.xaml
    /// </summary>
    public partial class UcLineChart2D : UserControl
    {
        /// <summary>
        /// One source per plotted series; Simulation appends to all three in step for every row.
        /// </summary>
        private ObservableDataSource<Point> source1;
        private ObservableDataSource<Point> source2;
        private ObservableDataSource<Point> source3;

        public UcLineChart2D()
        {
            InitializeComponent();
            Control_Loaded();

        }

        private void Simulation()
        {
            // Invariant culture fixes '.' as the decimal mark, so values parse the same on any
            // system locale.
            CultureInfo ci = CultureInfo.InvariantCulture;

            // открываем txt-шник, парсим его, и добавляем поочередно в источники данных
            Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();

            using (Stream stream = asm.GetManifestResourceStream("PowerStudio.DynamicDataDisplay.SimuData.txt"))
            using (StreamReader sr = new StreamReader(stream))
            {
                // The first line is a header and is read only to skip it.
                string hdr = sr.ReadLine();

                while (!sr.EndOfStream)
                {
                    string line = sr.ReadLine();

                    string[] arrays = line.Split(',');

                    // A row such as 1.5,2,3,4 yields (1.5,2), (1.5,3) and (1.5,4); a row with
                    // fewer than four fields throws IndexOutOfRangeException.
                    double x = double.Parse(arrays[0], ci);
                    double y1 = double.Parse(arrays[1], ci);
                    double y2 = double.Parse(arrays[2], ci);
                    double y3 = double.Parse(arrays[3], ci);

                    Point p1 = new Point(x, y1);
                    Point p2 = new Point(x, y2);
                    Point p3 = new Point(x, y3);

                    // добавим точку во все 3 источника данных
                    source1.AppendAsync(this.Dispatcher, p1);
                    source2.AppendAsync(this.Dispatcher, p2);
                    source3.AppendAsync(this.Dispatcher, p3);

                    // The pause blocks the calling thread for 50 ms per row.
                    Thread.Sleep(50);
                }
            }
        }


        private void Control_Loaded()
        {
        }
    }
}
