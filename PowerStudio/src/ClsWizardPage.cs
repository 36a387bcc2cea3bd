/*
 * Holds one wizard page: the control to display, its title, its header text, its help keyword and
 * five flags for the Next, Previous, Finish, Help and Cancel buttons. All of these are fixed at
 * construction except Next and Finish, which have setters.
 */
using System.Windows.Controls;

namespace PowerStudio
{
    public class ClsWizardPage
    {
        private string _Header;
        private bool _CanSelectCancel;
        private bool _CanSelectFinish;
        private bool _CanSelectHelp;
        private bool _CanSelectNext;
        private bool _CanSelectPrevious;
        private UserControl _Content;
        private string _HelpKeyword;
        private string _Title;

        /// <summary>
        /// The flags arrive in the order Next, Previous, Finish, Help, Cancel and callers pass them
        /// by position, so swapping two arguments swaps the buttons; for example false, true, true,
        /// true, true allows all but Next.
        /// </summary>
        public ClsWizardPage(UserControl content,
                             string title,
                             string header,
                             string helpKey,
                             bool canNext,
                             bool canPrevious,
                             bool canFinish,
                             bool canHelp,
                             bool canCancel)
        {
            _Content           = content;
            _Title             = title;
            _Header            = header;
            _HelpKeyword       = helpKey;
            _CanSelectNext     = canNext;
            _CanSelectPrevious = canPrevious;
            _CanSelectFinish   = canFinish;
            _CanSelectHelp     = canHelp;
            _CanSelectCancel   = canCancel;
        }

        #region Class properties
        /// <summary>
        /// Returns the stored UserControl as its ContentControl base type.
        /// </summary>
        public ContentControl Content
        {
            get
            {
                return _Content;
            }
        }

        public string Title
        {
            get
            {
                return _Title;
            }
        }

        public string Header
        {
            get
            {
                return _Header;
            }
        }

        public string HelpKeyword
        {
            get
            {
                return _HelpKeyword;
            }
        }

        /// <summary>
        /// Next and Finish are the only flags with setters, so only these two can change after the
        /// page is built.
        /// </summary>
        public bool CanSelectNext
        {
            get
            {
                return _CanSelectNext;
            }
            set
            {
                _CanSelectNext = value;
            }
        }

        public bool CanSelectPrevious
        {
            get
            {
                return _CanSelectPrevious;
            }
        }

        public bool CanSelectFinish
        {
            get
            {
                return _CanSelectFinish;
            }
            set
            {
                _CanSelectFinish = value;
            }
        }

        public bool CanSelectCancel
        {
            get
            {
                return _CanSelectCancel;
            }
        }

        public bool CanSelectHelp
        {
            get
            {
                return _CanSelectHelp;
            }
        }
        #endregion
    }
}
