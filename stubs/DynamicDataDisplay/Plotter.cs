// Stand-in for the chart library's plotter: draws each line graph as a polyline scaled to fit the
// control. No axes, ticks, legend, zoom or panning.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Microsoft.Research.DynamicDataDisplay.Charts;
using Microsoft.Research.DynamicDataDisplay.DataSources;

namespace Microsoft.Research.DynamicDataDisplay
{
    /// <summary>
    /// A 2D chart area holding line graphs.
    /// </summary>
    public class Plotter2D : FrameworkElement
    {
        private readonly List<(IPointDataSource Source, Pen Pen)> _Lines = new List<(IPointDataSource, Pen)>();

        /// <summary>
        /// Adds a line graph; the plotter redraws whenever the source changes.
        /// </summary>
        internal void AddLine(IPointDataSource source, Pen pen)
        {
            _Lines.Add((source, pen));
            source.DataChanged += (s, e) => Dispatcher.BeginInvoke(new Action(InvalidateVisual));
            InvalidateVisual();
        }

        /// <summary>
        /// Scales all lines together so that their points fill the control.
        /// </summary>
        protected override void OnRender(DrawingContext dc)
        {
            dc.DrawRectangle(Brushes.White, new Pen(Brushes.Gray, 1), new Rect(RenderSize));
            var lines = _Lines.Select(l => (l.Pen, Points: l.Source.GetPoints().ToList())).ToList();
            var all = lines.SelectMany(l => l.Points).ToList();
            if (all.Count == 0)
            {
                return;
            }
            double minX = all.Min(p => p.X), maxX = all.Max(p => p.X);
            double minY = all.Min(p => p.Y), maxY = all.Max(p => p.Y);
            double sx = maxX > minX ? RenderSize.Width / (maxX - minX) : 0;
            double sy = maxY > minY ? RenderSize.Height / (maxY - minY) : 0;
            foreach (var line in lines.Where(l => l.Points.Count > 1))
            {
                var geometry = new StreamGeometry();
                using (StreamGeometryContext ctx = geometry.Open())
                {
                    var pts = line.Points.Select(p => new Point((p.X - minX) * sx, RenderSize.Height - (p.Y - minY) * sy)).ToList();
                    ctx.BeginFigure(pts[0], false, false);
                    ctx.PolyLineTo(pts.Skip(1).ToList(), true, false);
                }
                dc.DrawGeometry(null, line.Pen, geometry);
            }
        }
    }

    /// <summary>
    /// The chart control placed in XAML.
    /// </summary>
    public class ChartPlotter : Plotter2D
    {
        /// <summary>
        /// The axis whose conversion gives the X values of time-based sources.
        /// </summary>
        public HorizontalTimeSpanAxis HorizontalAxis { get; set; }

        /// <summary>
        /// Rescales the view to the current points.
        /// </summary>
        public void FitToView()
        {
            InvalidateVisual();
        }
    }

    public static class Plotter2DExtensions
    {
        /// <summary>
        /// Adds a line of the given colour and thickness. The description names the line; the
        /// stand-in draws no legend.
        /// </summary>
        public static void AddLineGraph(this Plotter2D plotter, IPointDataSource pointSource, Color lineColor, double lineThickness, string description)
        {
            plotter.AddLine(pointSource, new Pen(new SolidColorBrush(lineColor), lineThickness));
        }
    }
}
