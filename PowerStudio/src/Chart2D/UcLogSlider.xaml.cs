/*
 * Extends Slider so the tooltip it shows while the thumb is dragged carries a formatted number
 * instead of the raw slider value. Each drag start and drag step first lets the base Slider update
 * its tooltip, then rewrites that tooltip's text. With Log scaling the value is read as a natural
 * log and shown as its exponential; otherwise the value is shown directly. The tooltip is the base
 * Slider's private field, reached once by reflection and then cached.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Reflection;
using PowerStudio.Util;

namespace PowerStudio.Chart2D
{
    /// <summary>
    /// Interaction logic for UcLogSlider.xaml
    /// </summary>
    public partial class UcLogSlider : Slider
    {
        /// <summary>
        /// Picks how FormatAutoToolTipContent turns the slider value into tooltip text; any value
        /// other than Log takes the plain path.
        /// </summary>
        private ChartScalingEnum _ChartScaling;
        public ChartScalingEnum ChartScaling
        {
            get { return _ChartScaling; }
            set { _ChartScaling = value; }
        }
        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
            // Runs after the base call so it reformats the content the base has just written for
            // the current drag position.
            FormatAutoToolTipContent();
        }

        protected override void OnThumbDragDelta(DragDeltaEventArgs e)
        {
            base.OnThumbDragDelta(e);
            FormatAutoToolTipContent();
        }

        private void FormatAutoToolTipContent()
        {
            
            switch (ChartScaling)
            {
                case ChartScalingEnum.Log:
                    //Format AutoToolTip content 
                    AutoToolTip.Content = ClsNumeric.ThreeSigFig(Math.Exp(Convert.ToDouble(AutoToolTip.Content)));
                    break;
                default:
                    //Format AutoToolTip content 
                    AutoToolTip.Content = ClsNumeric.ThreeSigFig(Convert.ToDouble(AutoToolTip.Content));
                    break;
            }



        }

        private ToolTip _autoToolTip;
        private ToolTip AutoToolTip
        {
            get
            {
                // Caches only a non-null result, so a null lookup is tried again on the next
                // access.
                if (_autoToolTip == null)
                {
                    FieldInfo fieldInfo = typeof(Slider).GetField("_autoToolTip",
                                                               BindingFlags.NonPublic | BindingFlags.Instance);
                    _autoToolTip = fieldInfo.GetValue(this) as ToolTip;
                }
                return _autoToolTip;

            }
        }
    }
}
