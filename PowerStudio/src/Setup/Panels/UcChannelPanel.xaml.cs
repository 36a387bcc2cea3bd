/*
 * Builds and maintains the wiring panel of the setup screen: one row per channel with a label, a
 * wiring combo box and a group-name text box, created in code and indexed by channel number in
 * three dictionaries. SetupInstrument must run first to store the instrument and the setup frame.
 * It then calls UpdateGroupControls, which rebuilds every row and the group tabs of the setup
 * frame from the instrument's physical groups. User edits flow back through
 * comboBox_SelectionChanged and groupTextBox_TextChanged, which change the instrument's groups and
 * call UpdateGroupControls again. Handlers are detached while rows are filled in code, so a
 * refresh does not re-enter them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PowerLink;
using PowerStudio.UserData;
using PowerStudio.Logger;
using PowerStudio.Util;

namespace PowerStudio.Setup.Panels
{
    /// <summary>
    /// Interaction logic for UcChannelPanel.xaml
    /// </summary>
    public partial class UcChannelPanel : UserControl
    {
        /// <summary>
        /// Text of the combo option that removes a channel from its group;
        /// comboBox_SelectionChanged compares the selection against it to map that choice to
        /// Wiring.Undefined.
        /// </summary>
        private const string DISABLED = "[Disabled]";
        /// <summary>
        /// Header given to tab 1, in place of the group name, when the instrument has one channel
        /// or is a PM3 model.
        /// </summary>
        private const string PM3HEADER = "Settings";
        
        /// <summary>
        /// Set by SetupInstrument and read by UpdateGroupControls and every handler, so it must be
        /// assigned before any of them run.
        /// </summary>
        public ClsInstrument Instrument;
        /// <summary>
        /// These three dictionaries are keyed by channel number, 1 to MAX_CHANNELS, and are filled
        /// once by Init.
        /// </summary>
        public Dictionary<int, ComboBox> ComboDict = new Dictionary<int, ComboBox>();
        public Dictionary<int, TextBlock> ChannelTextDict = new Dictionary<int, TextBlock>();
        public Dictionary<int, TextBox> GroupTextDict = new Dictionary<int, TextBox>();
        /// <summary>
        /// Supplies the group tab control whose items UpdateGroupControls shows, hides and renames.
        /// </summary>
        private UcSetupFrame SetupFrame;

        /// <summary>
        /// Constructor: initializes user interface, and dynamically inserts comboboxes into channel panel grid (design-time xaml doesn't render)
        /// </summary>
        public UcChannelPanel()
        {
            InitializeComponent();
            // At run time the rows are built here; in the designer, Init is deferred to the Loaded
            // event instead.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Init();
            }

            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            if (DesignerProperties.GetIsInDesignMode(this))
            {
                Init();
            }
        }

        /// <summary>
        /// Builds one grid row per channel: row i holds the label in column 1, the combo in column
        /// 2 and the group-name box in column 3. A second call would throw on the duplicate
        /// dictionary keys.
        /// </summary>
        private void Init()
        {
            Style channelNameStyle = (Style)this.FindResource("xAppChannelNameStyle");
            Style wiringNameStyle = (Style)this.FindResource("xAppWiringNameStyle");
            Style enabledGroupNameStyle = (Style)this.FindResource("xAppEnabledGroupNameStyle");
            Style disabledGroupNameStyle = (Style)this.FindResource("xAppDisabledGroupNameStyle");


            for (int i = 1; i <= ClsSettingData.MAX_CHANNELS; i++) //there are always 6 comboboxes in the attached channel panel
            {

                TextBlock textBlock = new TextBlock();
                textBlock.Text = String.Format("Channel {0}", i);
                Grid.SetColumn(textBlock, 1);
                Grid.SetRow(textBlock, i);
                textBlock.Style = channelNameStyle;
                ChannelTextDict.Add(i, textBlock);
                wiringGrid.Children.Add(textBlock);



                ComboBox comboBox = new ComboBox();
                // The Tag carries the channel number to the event handlers, which cast it back to
                // int.
                comboBox.Tag = i;
                Grid.SetColumn(comboBox, 2);
                Grid.SetRow(comboBox, i);
                comboBox.Style = wiringNameStyle;              
                ComboDict.Add(i, comboBox);
                wiringGrid.Children.Add(comboBox);
                comboBox.SelectionChanged += new SelectionChangedEventHandler(comboBox_SelectionChanged);


                TextBox groupTextBox = new TextBox();
                groupTextBox.Tag = i;
                // The default name takes a letter per row: 64 + 1 gives 'A', so channel 1 starts
                // as Group A and channel 2 as Group B.
                groupTextBox.Text = String.Format("Group {0}", (char)(64 + i));
                Grid.SetColumn(groupTextBox, 3);
                Grid.SetRow(groupTextBox, i);
                groupTextBox.Style = enabledGroupNameStyle;
                GroupTextDict.Add(i, groupTextBox);
                wiringGrid.Children.Add(groupTextBox);
                groupTextBox.TextChanged += new TextChangedEventHandler(groupTextBox_TextChanged);
            }//i
        }//init()


        /// <summary>
        /// Saves locally the data on the instrument. Called in case of opening a new setup, and thus the UcSetupFrame is reloaded with data concerning a new instrument
        /// If the instrument has no groups, the setup creates a default group on the first channel and applies its default setup; the UI is updated
        /// </summary>
        /// <param name="instrument"></param>
        public void SetupInstrument(ClsInstrument instrument, UcSetupFrame setupFrame)
        {
            this.Instrument = instrument;
            this.SetupFrame = setupFrame;

            // With no groups, group 1 is created on channel 1 with single-channel wiring. Controls
            // are refreshed before ApplyDefault, so group 1's presentationFrame is already
            // attached to its tab.
            if (this.Instrument.PhysicalGroupDict.Count == 0) //no groups attached, then create the default group on the first channel
            {
                this.Instrument.SetWiring(1, 1, Wiring._1);

                this.UpdateGroupControls();

                this.Instrument.ApplyDefault(1); //currently instruments have one group only
            }
            else
            {
                this.UpdateGroupControls();
            }

        }//setup instrument


        /// <summary>
        /// Resets level one controls to their first-start values
        /// </summary>
        public void UpdateGroupControls()
        {
            // Any exception here, including the one thrown for an instrument with no channels or
            // one from a null SetupFrame, is caught below and only logged, leaving the controls
            // partly updated.
            try
            {
                int noOfChannels = 0;
                if (this.Instrument.PhysicalChannelDict.Count == 0)
                {
                    throw (new Exception("Updating group tabs failed: there are no channels in the instrument!"));
                }
                else
                {
                    noOfChannels = this.Instrument.PhysicalChannelDict.Count;
                }

                // PM3003 and PM3004 are handled like single-channel instruments: the channel rows
                // are not refreshed, and wiring is chosen in the presentation frame of group 1.
                bool isPM3 = false;
                if (this.Instrument.InstrumentType == InstrumentType.PM3003 || this.Instrument.InstrumentType == InstrumentType.PM3004)
                {
                    isPM3 = true;
                }


                //visibility of one channel tab
                if (noOfChannels == 1 || isPM3)
                {
                    // In single-channel and PM3 mode tab 0 is hidden, and tab 1 is selected below
                    // so that a visible tab is shown.
                    UcTabItem singleTab = (UcTabItem)this.SetupFrame.groupTabControl.Items[0];
                    singleTab.Visibility = Visibility.Hidden;
                }


                //presentation frames in each group
                for (int i = 1; i <= 6; i++)
                {
                    // Tab item i belongs to group key i, so the tab control needs items 0 to 6. A
                    // group key above 6 gets no tab, and a missing item throws and is logged.
                    UcTabItem tabPage = (UcTabItem)this.SetupFrame.groupTabControl.Items[i];

                    if (this.Instrument.PhysicalGroupDict.ContainsKey(i))
                    {
                        if (i == 1)
                        {
                            if (noOfChannels == 1 || isPM3) //in case of one channel set custom header name and chose the second tab to be visible
                            {
                                tabPage.Header.Text = PM3HEADER;
                                this.SetupFrame.groupTabControl.SelectedIndex = 1;
                            }
                            else
                            {

                                tabPage.Header.Text = this.Instrument.PhysicalGroupDict[i].GroupName; //use name of the first group
                            }
                        }
                        else
                        {
                            tabPage.Header.Text = this.Instrument.PhysicalGroupDict[i].GroupName;
                        }
                        // The group keeps a reference to the frame hosted in its tab;
                        // SetCombosAndSpinners then fills that frame from the instrument for group
                        // i.
                        this.Instrument.PhysicalGroupDict[i].presentationFrame = (PresentationFrame.UcPresentationFrame)tabPage.Content;
                        // Only group 1 on a PM3 shows the wiring combo inside its frame; in every
                        // other case it is hidden.
                        if (i == 1 && isPM3 != false)
                        {
                            this.Instrument.PhysicalGroupDict[i].presentationFrame.ShowWiringCombBox();
                        }
                        else
                        {
                            this.Instrument.PhysicalGroupDict[i].presentationFrame.HideWiringCombBox();
                        }
                        this.Instrument.PhysicalGroupDict[i].presentationFrame.SetCombosAndSpinners(this.Instrument, i);
                        tabPage.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        tabPage.Visibility = Visibility.Hidden; //tab header is empty

                    }
                }//for i





                //determine first available channel to bind
                int firstUnboundChannel = 0;
                // Finds the highest channel attached to any group; the channel after it is the
                // only unbound one whose combo gets enabled. Example with 4 channels and group 1
                // on channels 1 and 2: the highest is 2, so channel 3 becomes selectable. If
                // channel 4 is attached, the value stays 4. With no groups the result is channel
                // 1.
                foreach (KeyValuePair<int, ClsPhysicalGroup> groupItem in this.Instrument.PhysicalGroupDict)
                {
                    foreach (int ch in groupItem.Value.AttachedChannelList)
                    {
                        if (ch > firstUnboundChannel)
                        {
                            firstUnboundChannel = ch;
                        }
                    }
                }
                if (firstUnboundChannel >= noOfChannels)
                {
                    firstUnboundChannel = noOfChannels; //no free channel
                }
                else
                {
                    firstUnboundChannel++; //channel to be the next to bind
                }



                // Channel rows are refreshed only for multi-channel instruments that are not PM3
                // models.
                if (noOfChannels > 1 && !isPM3) 
                {

                    string strChName = null;
                    for (int i = 1; i <= ClsSettingData.MAX_CHANNELS; i++)
                    {
                        strChName = String.Format("Channel {0}", i);
                        if (i <= noOfChannels)
                        {
                            bool isBound = false;
                            bool isFirstChInGroup = false;
                            string strGroupName = null;
                            Wiring wiring = Wiring.Undefined;

                            // Searches the groups for one that holds channel i. strGroupName and
                            // wiring keep the values of the last group examined, so for an unbound
                            // channel they come from the final group in the dictionary.
                            // isFirstChInGroup depends on i sitting at index 0 of the attached
                            // list, that is on list order, not on the smallest channel number.
                            foreach (KeyValuePair<int, ClsPhysicalGroup> item in this.Instrument.PhysicalGroupDict)
                            {

                                strGroupName = item.Value.GroupName;
                                wiring = item.Value.Wiring;

                                foreach (int chId in item.Value.AttachedChannelList)
                                {
                                    if (item.Value.AttachedChannelList.Contains(i))
                                    {
                                        isBound = true;
                                        if (item.Value.AttachedChannelList.IndexOf(i) == 0)
                                        {
                                            isFirstChInGroup = true;
                                        }
                                        break;
                                    }
                                }

                                if (isBound)
                                {
                                    break;
                                }

                            }//foreach


                            this.ChannelTextDict[i].Visibility = Visibility.Visible;
                            this.ChannelTextDict[i].Text = strChName;

                            //wiring combobox
                            if (isBound)
                            {
                                // Bound rows show the group's wiring and name; only the row at the
                                // start of a group gets an editable combo and the enabled name
                                // style, as decided in the two setup methods.
                                this.ComboDict[i].Visibility = Visibility.Visible;
                                this.ComboDict[i].IsEnabled = true;
                                this.SetUpWiringCombobox(i, wiring, isBound, isFirstChInGroup, firstUnboundChannel);

                                //group textbox
                                this.GroupTextDict[i].Visibility = Visibility.Visible;
                                this.SetUpGroupName(i, strGroupName, isFirstChInGroup);
                            }
                            else
                            {
                                //wiring combobox
                                this.ComboDict[i].Visibility = Visibility.Visible;
                                // Disabled here, but SetUpWiringCombobox enables it again if i is
                                // the first unbound channel.
                                this.ComboDict[i].IsEnabled = false;
                                this.SetUpWiringCombobox(i, wiring, isBound, isFirstChInGroup, firstUnboundChannel);

                                //group text box
                                this.GroupTextDict[i].Visibility = Visibility.Hidden;
                            }
                        }//if i<=noOfCh
                        else
                        {//all the comboboxes and group textboxes that are not bound to a channel
                            // Rows beyond the instrument's channel count are hidden entirely.
                            this.ChannelTextDict[i].Visibility = Visibility.Hidden;

                            this.ComboDict[i].Visibility = Visibility.Hidden;
                            this.ComboDict[i].IsEnabled = false;


                            this.GroupTextDict[i].Visibility = Visibility.Hidden;
                        }
                    }//for i
                }
                
            }
            catch (Exception e)
            {
                ClsLogger.Error("UcChannelPanel", "UpdateGroupControls", e.Message, ClsLogger.Levels.DEBUG);
            }

        }//updategroupControls



        /// <summary>
        /// Fills the wiring combo of one row. The handler is removed first because clearing items
        /// and setting SelectedIndex raise SelectionChanged, which would otherwise call SetWiring
        /// and UpdateGroupControls again from inside a refresh.
        /// </summary>
        private void SetUpWiringCombobox(int ch, Wiring wiring, bool isBound, bool isFirstChInGroup, int firstUnboundCh)
        {

            this.ComboDict[ch].SelectionChanged -= new SelectionChangedEventHandler(comboBox_SelectionChanged);
            this.ComboDict[ch].Items.Clear();
            // A later channel of a group only displays the group's wiring, as a single disabled
            // item. The handler stays detached in this branch and is reattached when a later
            // refresh reaches the other branch.
            if (isBound && !isFirstChInGroup)
            {//end of wiring, not enabled
                this.ComboDict[ch].IsEnabled = false;
                this.ComboDict[ch].Items.Add(EnumHelper.GetDescription(wiring, false));
                this.ComboDict[ch].SelectedIndex = 0;

            }
            else
            {
                if (ch != 1) //channel 1: no disabled option
                {
                    this.ComboDict[ch].Items.Add(DISABLED);
                }
                int noOfChannels = 0;
                if (this.Instrument.PhysicalChannelDict.Count != 0)
                {
                    noOfChannels = this.Instrument.PhysicalChannelDict.Count;
                }
                else
                {
                    // Without channels the method stops here, with the handler still detached.
                    return;
                }

                // emptyCh counts the channels from ch to the last one, which is the room a wiring
                // starting at ch can use. Example: 4 channels and ch = 3 give 2, so wirings of
                // length 1 or 2 are listed, while _1_1_1 (3) and _3_3 (6) are left out.
                int emptyCh = noOfChannels - ch + 1;
                // For channels 2 and up, index 0 is DISABLED. It stays selected unless a matching
                // wiring is found below for a bound channel.
                this.ComboDict[ch].SelectedIndex = 0; //sets the wiring DISABLED itt

                int thisOptLen;
                foreach (ClsParam<Wiring> wir in this.Instrument.PMConnection.PMxxxx.WiringOptions)
                {
                    // WiringLength returns 0 for wiring types it does not map, and the test below
                    // skips those.
                    thisOptLen = ClsPhysicalGroup.WiringLength(wir.Type);

                    if (thisOptLen <= emptyCh && thisOptLen != 0) //skip:too long, or not instrument :may be some setupfile issue
                    {
                        this.ComboDict[ch].Items.Add(wir.Name);
                        if (wiring == wir.Type)
                        {
                            if (isBound)
                            {
                                // The index is looked up by name because the DISABLED entry, when
                                // present, shifts every option down by one.
                                this.ComboDict[ch].SelectedIndex = this.ComboDict[ch].Items.IndexOf(wir.Name);

                            }
                        }
                    }
                }//foreach

                // An unbound channel is editable only if it is the next free one, so a new group
                // can only start right after the last attached channel.
                if (!isBound && ch != firstUnboundCh)
                {
                    this.ComboDict[ch].IsEnabled = false;
                }
                else
                {
                    this.ComboDict[ch].IsEnabled = true;
                }
                this.ComboDict[ch].SelectionChanged += new SelectionChangedEventHandler(comboBox_SelectionChanged);

            }
        }


        /// <summary>
        /// Sets the group-name box for one row: the editable style goes only on a group's first
        /// channel. The text is written with TextChanged detached, so the refresh does not rename
        /// the group and call UpdateGroupControls again.
        /// </summary>
        private void SetUpGroupName(int ch, string name, bool isFirstChInGroup)
        {
            Style enabledGroupNameStyle = (Style)this.FindResource("xAppEnabledGroupNameStyle");
            Style disabledGroupNameStyle = (Style)this.FindResource("xAppDisabledGroupNameStyle");

            if (isFirstChInGroup)
            {
                this.GroupTextDict[ch].Style = enabledGroupNameStyle;
            }
            else
            {
                this.GroupTextDict[ch].Style = disabledGroupNameStyle;
            }

            this.GroupTextDict[ch].TextChanged -= new TextChangedEventHandler(groupTextBox_TextChanged);
            this.GroupTextDict[ch].Text = name;
            this.GroupTextDict[ch].TextChanged += new TextChangedEventHandler(groupTextBox_TextChanged);
        }


        /// <summary>
        /// Restores the start state: group 1 on channel 1 with single-channel wiring. It then
        /// refreshes and applies that group's defaults, in the same order as SetupInstrument.
        /// </summary>
        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            this.Instrument.SetWiring(1, 1, Wiring._1);
            this.UpdateGroupControls();

            this.Instrument.ApplyDefault(1); //currently instruments have one group only
        }

        /// <summary>
        /// Updates presentation options acc. to user's wiring choice
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The combo's Tag, set in Init, identifies the channel.
            ComboBox comboBox = (ComboBox)sender;
            int ch = (int)comboBox.Tag;

            try
            {
                int relatedPhysicalGroup = 0;  //when the user initially selects,  there is no group associated with the channel
                foreach (KeyValuePair<int, ClsPhysicalGroup> item in this.Instrument.PhysicalGroupDict)
                {
                    if (item.Value.AttachedChannelList.Contains(ch)) //if there is a group associated with the channel, we get the group's key
                    {
                        relatedPhysicalGroup = item.Key;
                        break;
                    }
                }
                if (relatedPhysicalGroup == 0) //if there isn't an associated group
                {
                    // An unbound channel gets a new group key one past the current count; with
                    // groups 1 and 2 present, the new key is 3.
                    relatedPhysicalGroup = this.Instrument.PhysicalGroupDict.Count + 1;  //new group, then the key will be this number
                }


                Wiring wiring = Wiring.Undefined;

                if (this.ComboDict[ch].SelectedValue.ToString() == DISABLED)
                {
                    wiring = Wiring.Undefined;
                }
                else
                {
                    // Option names become enum names by prefixing an underscore and parsing
                    // without regard to case, so an option named 1_1_1 would map to Wiring._1_1_1.
                    // A name with no matching member throws, and the exception is logged.
                    wiring = (Wiring)Enum.Parse(typeof(Wiring), "_" + this.ComboDict[ch].SelectedValue.ToString(), true);
                }

                // The refresh that follows SetWiring rebuilds all rows with handlers detached, so
                // it does not re-enter this handler.
                this.Instrument.SetWiring(relatedPhysicalGroup, ch, wiring);
                this.UpdateGroupControls();

                if (this.Instrument.PhysicalGroupDict.ContainsKey(relatedPhysicalGroup)) //sets the default parameters for the wiring choice of the user
                {
                    this.Instrument.ApplyDefault(relatedPhysicalGroup);
                }
                

            }
            catch (Exception exc)
            {
                ClsLogger.Error("UcChannelPanel", "comboBox_SelectionChanged", exc.Message, ClsLogger.Levels.DEBUG);
            }


        }
     

        /// <summary>
        /// Updates the groupname
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void groupTextBox_TextChanged(object sender, EventArgs e)
        {
            TextBox txtbox = (TextBox)sender;
            int ch = (int)txtbox.Tag;
            Console.WriteLine("GroupText[{0}] text changed: Length {1}, caret position {2}", ch, txtbox.Text.Length, txtbox.CaretIndex);
            try
            {
                int relatedPhysicalGroup = 0; 
                foreach (KeyValuePair<int, ClsPhysicalGroup> item in this.Instrument.PhysicalGroupDict)
                {
                    if (item.Value.AttachedChannelList.Contains(ch)) //gets the group of the channel
                    {
                        relatedPhysicalGroup = item.Key;
                        break;
                    }
                }
                // Boxes of unbound channels have no group, so edits there change nothing.
                // Otherwise the group is renamed, and the refresh rewrites the tab headers and
                // every row's name box, with this handler detached in SetUpGroupName.
                if (relatedPhysicalGroup != 0)
                {
                    this.Instrument.PhysicalGroupDict[relatedPhysicalGroup].GroupName = txtbox.Text;
                    this.UpdateGroupControls();
                }

            }
            catch (Exception exc)
            {
                ClsLogger.Error("UcChannelPanel", "groupTextBox_TextChanged", exc.Message, ClsLogger.Levels.DEBUG);
            }

        }//groupname change for channel

    }//class
}
