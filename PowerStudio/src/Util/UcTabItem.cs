/*
 * A TabItem whose header starts as a centred TextBlock at least 57 wide; the new Header property
 * exposes it as a TextBlock, so callers can set Header.Text.
 */
using System.Windows.Controls;
using System.Windows;

namespace PowerStudio.Util {
    public class UcTabItem : TabItem {

        public UcTabItem(){
            TextBlock tb = new TextBlock();
            tb.TextAlignment = System.Windows.TextAlignment.Center;
            tb.MinWidth = 57;
            base.Header = tb;
        }

        public new TextBlock Header {
            get { return (TextBlock)base.Header; }
            set { base.Header = value; } 
        }
    }
}
