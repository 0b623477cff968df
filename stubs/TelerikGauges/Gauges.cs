// Stand-in for Telerik's WPF gauges, which no package source here serves. It answers to the same XAML
// namespace and keeps the scale's Min, Max and Indicators and each indicator's Value, but draws nothing
// of its own: the Monitor's panels show the same values in their text.
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "TelerikGauges")]

namespace TelerikGauges
{
    public class RadRadialGauge : ContentControl
    {
    }

    public class RadVerticalLinearGauge : ContentControl
    {
    }

    public class GaugeScale : FrameworkElement
    {
        public double Min { get; set; }
        public double Max { get; set; }
        public Collection<GaugeIndicator> Indicators { get; } = new Collection<GaugeIndicator>();
    }

    public class RadialScale : GaugeScale
    {
    }

    public class VerticalLinearScale : GaugeScale
    {
    }

    public class GaugeIndicator : FrameworkElement
    {
        public double Value { get; set; }
    }

    public class Needle : GaugeIndicator
    {
    }

    public class BarIndicator : GaugeIndicator
    {
    }
}
