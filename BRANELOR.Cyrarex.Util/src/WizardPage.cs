using System.ComponentModel;

namespace BRANELOR.Cyrarex.Util
{
    /// <summary>
    /// One page of a WizardDialog: the view model its view binds to. The dialog activates the page
    /// when it is shown, asks it to save its entries when the user moves on, and lets the user move
    /// on only while the page is Valid.
    /// </summary>
    public abstract class WizardPage : INotifyPropertyChanged
    {
        private bool _valid = true;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The wizard's data; set when the page is first activated.</summary>
        public WizardData WizardData { get; private set; }

        public bool Valid
        {
            get { return _valid; }
            protected set
            {
                if (_valid == value)
                    return;
                _valid = value;
                SendPropertyChanged("Valid");
            }
        }

        /// <summary>Called each time the page is shown.</summary>
        public virtual void OnActivate(WizardData wizardData)
        {
            WizardData = wizardData;
            UpdateValidity();
        }

        /// <summary>Copies the page's entries into WizardData.</summary>
        public virtual void SaveEntries()
        {
        }

        /// <summary>Sets Valid from the page's entries.</summary>
        public virtual void UpdateValidity()
        {
        }

        protected void SendPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
