/*
 * Wraps a slider and three labels so callers can work in real units while the inner LogSlider, in
 * Log scaling, works in natural-log units. Each setter stores the caller's value in a field, then
 * pushes either that value or its Math.Log to LogSlider. The Value getter converts back with
 * Math.Exp. ChartScaling is read at the moment each other setter runs, so it must be set first;
 * changing it later does not reconvert what was already pushed. Non-positive inputs in Log mode
 * are replaced by fixed slider values instead of being logged.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Chart2D
{
    /// <summary>
    /// Interaction logic for UcLabelLogSlider.xaml
    /// </summary>
    public partial class UcLabelLogSlider : UserControl
    {
        #region Fields
        /// <summary>
        /// These fields hold only the caller-unit copies; the slider holds the converted values.
        /// The constructor does not push these initial values to LogSlider, so the slider keeps its
        /// XAML settings until a setter runs.
        /// </summary>
        private ChartScalingEnum _ChartScaling;
        private double _Maximum = 10;
        private double _Minimum = .001;
        private double _Step = 1;
        private string _Title;
        private double _TickFrequency;
        private double _Value = 1;
        #endregion
        #region Constructor
        public UcLabelLogSlider()
        {
            this.InitializeComponent();
        }
        #endregion
        #region Properties
        public ChartScalingEnum ChartScaling
        {
            set
            {
                this._ChartScaling = value;
                // Forwards the mode so the inner slider and this wrapper agree on the scale.
                this.LogSlider.ChartScaling = value;
            }
            get
            {
                return this._ChartScaling;
            }
        }
        public string Title
        {
            set
            {
                this._Title = value;
                this.titleLabel.Content = value;
            }
            get
            {
                return this._Title;
            }
        }
        public double Maximum
        {
            set
            {
                // Exceptions from the slider are swallowed, so topLabel is still updated with the
                // raw value even if the range assignment fails.
                try
                {
                    this._Maximum = value;
                    switch (this.ChartScaling)
                    {
                        case ChartScalingEnum.Log:
                            {
                                // Math.Log would give -Infinity for zero and NaN for negatives, so
                                // the maximum falls back to 100 log units. Otherwise, for example,
                                // 1000 becomes ln 1000 ≈ 6.91.
                                if (value <= 0)
                                {
                                    this.LogSlider.Maximum = 100;
                                }
                                else
                                this.LogSlider.Maximum = Math.Log(value);
                                break;
                            }
                        case ChartScalingEnum.None:
                        default:
                            this.LogSlider.Maximum = value;
                            break;
                    }
                }
                catch(Exception ex)
                {
                    
                }

                // The label shows the caller's value, not its log.
                this.topLabel.Content = Util.ClsNumeric.ThreeSigFig(value);
            }
            get
            {
                return this._Maximum;
            }
        }

        public double Minimum
        {
            set
            {
                try
                {
                    this._Minimum = value;
                    switch (this.ChartScaling)
                    {
                        case ChartScalingEnum.Log:
                            {
                                if (value <= 0)
                                {
                                    // A non-positive minimum maps to 0 log units; otherwise, for
                                    // example, 0.001 becomes ln 0.001 ≈ -6.91.
                                    this.LogSlider.Minimum = 0;
                                }
                                else
                                this.LogSlider.Minimum = Math.Log(value);
                                break;
                            }
                        case ChartScalingEnum.None:
                        default:
                            this.LogSlider.Minimum = value;
                            break;
                    }
                }
                catch (Exception ex)
                {

                }
                // Values below 0.001, including zero and negatives, show as "0"; others use N2, so
                // 0.001 shows 0.00 and 2.5 shows 2.50.
                if (value < .001)
                {
                    this.bottomLabel.Content = "0";
                }
                else
                {
                    this.bottomLabel.Content = value.ToString("N2");
                }

            }
            get
            {
                return this._Minimum;
            }
        }

        public double Step
        {
            set
            {
                this._Step = value;
                Double s = value;
                // Only Log mode converts; None and any other scaling leave s equal to the raw
                // step. In Log mode a step of 10 becomes ln 10 ≈ 2.30, so each move multiplies the
                // real value by about 10. A non-positive step falls back to 1 log unit.
                switch (this.ChartScaling)
                {
                    case ChartScalingEnum.Log:
                        if (value <=0)
                        {
                            s = 1;
                        }
                        else
                        {
                            s = Math.Log(value);
                        }
                        break;
                    case ChartScalingEnum.None:
                        break;
                }
                // Small and large changes are kept equal.
                this.LogSlider.SmallChange = s;
                this.LogSlider.LargeChange = s; ;
            }
            get
            {
                return this._Step;
            }
        }
        /// <summary>
        /// TickFrequency property sets and gets the interval in tick marks
        /// </summary>
        public double TickFrequency
        {
            set
            {
                this._TickFrequency = value;
                switch (this.ChartScaling)
                {
                    case ChartScalingEnum.Log:
                        // Ticks are spaced in log units: 10 gives ln 10 ≈ 2.30, one tick per
                        // tenfold change. Non-positive input falls back to 1.
                        if(value <= 0)
                        {
                            this.LogSlider.TickFrequency = 1;
                        }
                        else
                        {
                            this.LogSlider.TickFrequency = Math.Log(value);
                        }
                            break; 
                    case ChartScalingEnum.None:
                        default:
                        LogSlider.TickFrequency = value;
                        break;
                }
            }
            get
            {
                //This is not converted back because this only 
                //effects the design.
                return this._TickFrequency;
            }
        }
        public double Value
        {
            set
            {
                this._Value = value;
                switch (this.ChartScaling)
                {
                    case ChartScalingEnum.Log:
                        {
                            // A non-positive value puts the slider at 1 log unit, which the getter
                            // then reads back as e ≈ 2.718, not the value that was set.
                            if (value <=0)
                            {
                                LogSlider.Value = 1;
                            }
                            else
                            {
                                this.LogSlider.Value = Math.Log(value);
                            }
                            break;
                        }
                    case ChartScalingEnum.None:
                    default:
                        this.LogSlider.Value = value;
                        break;
                }
            }
            get
            {
                // _Value is returned only when ChartScaling is neither Log nor None; both named
                // cases overwrite it from the slider.
                Double o = this._Value;
                switch (this.ChartScaling)
                {
                    case ChartScalingEnum.Log:
                        // In Log mode the getter ignores _Value and reads the slider position back
                        // through Exp, so it follows user dragging and range clamping. In None
                        // mode it returns the slider position directly.
                        o = Math.Exp(this.LogSlider.Value);
                        break;
                    case ChartScalingEnum.None:
                        o = this.LogSlider.Value;
                        break;
                }
                return o;
            }
        }
        #endregion
    }
}
