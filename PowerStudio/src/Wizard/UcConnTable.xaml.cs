/*
 * Shows wiring instructions as label/text pairs in two columns. AddToLeft and AddToRight both
 * route through Add, which builds a styled panel from named resources and appends it to the chosen
 * column; Clear empties both. The static GetText picks the instruction string for a current
 * sensing method and instrument type. In the designer, sample entries fill the columns so the
 * layout can be previewed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace PowerStudio.Wizard
{

    public partial class UcConnTable : UserControl
    {

        /// <summary>
        /// Names for the onRight flag of Add, so false means the left column.
        /// </summary>
        const bool ToLeft = false;
        const bool ToRight = true;

        public UcConnTable()
        {
            InitializeComponent();

            // Sample content appears only in design mode; at run time the columns start empty.
            if (DesignerProperties.GetIsInDesignMode(this))
            {
                FakeContent();
            }
        }


        // Clear all content in the column Stackpanels
        public void Clear()
        {
            LeftColumn.Children.Clear();
            RightColumn.Children.Clear();
        }

        public void AddToLeft(string label, string text)
        {
            Add(ToLeft, label, text);
        }


        public void AddToRight(string label, string text)
        {
            Add(ToRight, label, text);
        }


        // Creates a small formated panel containing the reference and the instructional text
        // and then add it to the appropriate column.
        private void Add(bool onRight, string label, string text)
        {
            StackPanel panel = new StackPanel();
            // FindResource throws if a key is not found, so all three style keys must be reachable
            // from this control's resources.
            panel.Style = (Style)FindResource("xWizInstructionPanel");

            TextBlock refTextBlock = new TextBlock();
            refTextBlock.Style = (Style)FindResource("xWizInstructionRef");
            refTextBlock.Text = label;
            panel.Children.Add(refTextBlock);

            TextBlock instructTextBlock = new TextBlock();
            instructTextBlock.Style = (Style)FindResource("xWizInstructionText");
            instructTextBlock.Text = text;
            panel.Children.Add(instructTextBlock);

            // Panels are appended, so entries appear in call order within each column.
            if (onRight) RightColumn.Children.Add(panel);
            else LeftColumn.Children.Add(panel);
        }


        /// <summary>
        /// Maps the sensing method and instrument type to a wiring instruction. use1AShunt only
        /// matters for direct or CT sensing on Mellato, Norma or Noisetek. For example, Norma
        /// without it gives the 30A input, and Mellato gives the 20A input.
        /// </summary>
        public static string GetText(CurrentSense cSense, PowerLink.InstrumentType instr, bool use1AShunt = false)
        {
            // A voltage output transducer always maps to the external shunt input, whatever the
            // instrument; None and any unlisted method fall back to the internal shunt input.
            switch (cSense)
            {
                case CurrentSense.DirectMeasure:
                case CurrentSense.CurrentTransformer:
                    switch (instr)
                    {
                        case PowerLink.InstrumentType.Mellato:
                            if (use1AShunt)
                            {
                                return  "Please use the Internal 1A shunt input";
                            }
                            else
                            {
                                return "Please use the Internal 20A shunt input";
                            }
                        case PowerLink.InstrumentType.Norma:
                            if (use1AShunt)
                            {
                                return "Please use the Internal 1A shunt input";
                            }
                            else
                            {
                                return "Please use the Internal 30A shunt input";
                            }
                        // This case points to a separate Mellato shunt module rather than an
                        // internal input: 1A with the flag, otherwise 30A.
                        case PowerLink.InstrumentType.Noisetek:
                            if (use1AShunt)
                            {
                                return "Please use a Mellato 1A shunt module";
                            }
                            else
                            {
                                return "Please use a Mellato 30A shunt module";
                            }
                        // Other and unlisted instrument types ignore use1AShunt.
                        case PowerLink.InstrumentType.Other:
                        default:
                            return "Please use the Internal shunt input";
                    }
                case CurrentSense.VoltageOutputTransducer:
                    return "Please use the External Shunt input";
                case CurrentSense.None:
                default:
                    return "Please use the Internal shunt input";
            }

        }

        // Fake content for the design environment
        private void FakeContent()
        {
            // These sample strings are fixed text and are not produced by GetText.
            AddToLeft("A1", "Please use the internal 30A shunt input");
            AddToRight("A4", "Please use the internal shunt input");

            AddToLeft("A2", "Please use manufacturer's 30A shunt module");
            AddToRight("A5", "Please use the internal 1A shunt input");

            AddToLeft("A3", "Please use the External Shunt input");
            AddToRight("A6", "Please use a manufacturer's 1A shunt module");
        }
    }
}
