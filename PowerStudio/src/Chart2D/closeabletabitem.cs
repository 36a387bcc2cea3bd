using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Chart2D
{
    public class CloseableTabItem : TabItem
    {
        #region Constructors
        static CloseableTabItem()
        {
            // Makes WPF look for a theme style keyed to this type. There is none: the style for
            // this type in App.xaml supplies the template with PART_Close.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CloseableTabItem),
                    new FrameworkPropertyMetadata(typeof(CloseableTabItem)));
        }
        #endregion

        /// <summary>
        /// Bubbles, so an ancestor can also handle closes from any tab.
        /// </summary>
        public static readonly RoutedEvent CloseTabEvent = EventManager.RegisterRoutedEvent(
            "CloseTab", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CloseableTabItem));
        public event RoutedEventHandler CloseTab
        {
            add { AddHandler(CloseTabEvent, value); }
            remove { RemoveHandler(CloseTabEvent, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var closeButton = GetTemplateChild("PART_Close") as Button;
            // A template without PART_Close leaves the tab with no way to raise CloseTab.
            if (closeButton != null)
            {
                closeButton.Click += new RoutedEventHandler(closeButton_Click);
            }
        }

        void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // Source is this tab, so handlers can tell which tab asked to close.
            RaiseEvent(new RoutedEventArgs(CloseTabEvent, this));
        }
    }
}
