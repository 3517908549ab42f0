/*
 * Shows one named set of thirty beta coefficients as editable text fields and writes the edits
 * back through a Repository. The constructor loads the "Default" set, and choosing another name in
 * SelectedBetaSetName reloads every value from the repository. Each value is held as a double
 * field behind a string property; reading it formats the value with the invariant culture, and
 * writing it parses the text, falling back to 0 when the text does not parse. UpdateBetaDataValues
 * copies all thirty fields onto the stored set for the selected name and saves. It closes the
 * screen on success and sets ErrorMessage on failure, and one repository instance serves every
 * load and save until Dispose releases it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using Caliburn.Micro;
using RiskPredictionModel.Common;
using RiskPredictionModel.Common.Data;

namespace RiskPredictionModel.WPF.ViewModels
{
    /// <summary>
    /// A Caliburn.Micro Screen, so TryClose and NotifyOfPropertyChange come from the base class. It
    /// implements IDisposable only so the repository it creates can be released with the screen.
    /// </summary>
    public class BetaValuesViewModel : Screen, IDisposable
    {

        #region Members

        /// <summary>
        /// The thirty double fields below are the values that are actually edited and saved. The
        /// matching string properties only convert to and from them, and UpdateBetaDataValues reads
        /// these fields directly, not the strings.
        /// </summary>
        private double _period1;
        private double _period2;
        private double _age1;
        private double _age2;
        private double _age3;
        private double _age4;
        private double _age5;
        private double _age6;
        private double _age7;
        private double _age8;
        private double _age9;
        private double _age10;
        private double _age11;
        private double _birth;
        private double _numBirth;
        private double _bbd;
        private double _fhbc;
        private double _menarche1;
        private double _menarche2;
        private double _menarche3;
        private double _menarche4;
        private double _menarche5;
        private double _menarche6;
        private double _durationBreastfeed;
        private double _height;
        private double _bmi1;
        private double _bmi2;
        private double _bmi3;
        private double _alcohol;
        private double _intercept;
        /// <summary>
        /// The raw name last assigned through SelectedBetaSetName. It stays null until the user
        /// picks a set, and the getter turns null or empty into "Default".
        /// </summary>
        private string _betaSetName;
        /// <summary>
        /// Backing field for ErrorMessage. It is set only when a save throws; a successful save
        /// closes the screen instead.
        /// </summary>
        private string _errorMessage;

        /// <summary>
        /// Created by the field initializer, which runs before the constructor body, so GetBetaData
        /// can already use it during construction. The same instance reads the set, receives the
        /// edited values and saves them, and Dispose releases it.
        /// </summary>
        private readonly Repository _repo = new Repository();

        /// <summary>
        /// Float allows leading and trailing white space, a leading sign, a decimal point and an
        /// exponent, and AllowThousands adds the invariant group separator ','. With the invariant
        /// culture, "1,234.5" parses to 1234.5 and "1e-3" parses to 0.001. A comma is read as a
        /// grouping mark, so "0,5" becomes 5, not 0.5.
        /// </summary>
        private const NumberStyles ParseStyles = NumberStyles.Float | NumberStyles.AllowThousands;

        #endregion

        #region Constructor

        /// <summary>
        /// At this point _betaSetName is still null, so the values shown and the set that
        /// UpdateBetaDataValues later saves both resolve to "Default" until the user selects
        /// another name.
        /// </summary>
        public BetaValuesViewModel()
        {
            // This goes through the public string setters, so each loaded value raises its own
            // change notification while the screen is being built.
            GetBetaData("Default");

            DisplayName = "Risk Prediction Model";
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each read runs a new repository query and builds a new collection. A binding that reads
        /// this property again gets a fresh list rather than the one it already holds.
        /// </summary>
        public ObservableCollection<string> BetaSetName => new ObservableCollection<string>(_repo.GetBetaSetNames());

        /// <summary>
        /// Changing the selection discards any unsaved edits, because the setter reloads every
        /// field from the repository for the new name.
        /// </summary>
        public string SelectedBetaSetName
        {
            get
            {
                // A null or empty stored name falls back to "Default", so UpdateBetaDataValues
                // always has a name to look up.
                if (!string.IsNullOrEmpty(_betaSetName))
                    return _betaSetName;
                return "Default";
            }

            set
            {
                _betaSetName = value;
                // The reload runs before the selection notification, so by the time the view hears
                // of the new name, all thirty value properties have already raised their own
                // notifications with the new set's numbers.
                GetBetaData(_betaSetName);
                NotifyOfPropertyChange(() => SelectedBetaSetName);
            }
        }

        /// <summary>
        /// The label properties read their text from the resource class on every get. They carry no
        /// state and raise no notifications.
        /// </summary>
        public string Period1Label => RiskPredictionModelResources.Period1;

        public string Period2Label => RiskPredictionModelResources.Period2;

        public string Age1Label => RiskPredictionModelResources.Age1;

        public string Age2Label => RiskPredictionModelResources.Age2;

        public string Age3Label => RiskPredictionModelResources.Age3;

        public string Age4Label => RiskPredictionModelResources.Age4;

        public string Age5Label => RiskPredictionModelResources.Age5;

        public string Age6Label => RiskPredictionModelResources.Age6;

        public string Age7Label => RiskPredictionModelResources.Age7;

        public string Age8Label => RiskPredictionModelResources.Age8;

        public string Age9Label => RiskPredictionModelResources.Age9;

        public string Age10Label => RiskPredictionModelResources.Age10;

        public string Age11Label => RiskPredictionModelResources.Age11;

        public string IsBirthLabel => RiskPredictionModelResources.IsBirth;

        public string BirthNumberLabel => RiskPredictionModelResources.NumBirth;

        public string BbdLabel => RiskPredictionModelResources.BBD;

        public string FhBcLabel => RiskPredictionModelResources.FHBC;

        public string Menarche1Label => RiskPredictionModelResources.AgeMenarche1;

        public string Menarche2Label => RiskPredictionModelResources.AgeMenarche2;

        public string Menarche3Label => RiskPredictionModelResources.AgeMenarche3;

        public string Menarche4Label => RiskPredictionModelResources.AgeMenarche4;

        public string Menarche5Label => RiskPredictionModelResources.AgeMenarche5;

        public string Menarche6Label => RiskPredictionModelResources.AgeMenarche6;

        public string BreastfeedLabel => RiskPredictionModelResources.DurationBreastfeed;

        public string HeightLabel => RiskPredictionModelResources.Height;

        public string Bmi1Label => RiskPredictionModelResources.BMI1;

        public string Bmi2Label => RiskPredictionModelResources.BMI2;

        public string Bmi3Label => RiskPredictionModelResources.BMI3;

        public string AlcoholLabel => RiskPredictionModelResources.Alcohol;

        public string InterceptLabel => RiskPredictionModelResources.Intercept;

        /// <summary>
        /// Holds text for the view when a save fails. The setter raises a change notification so
        /// the message appears without a reload.
        /// </summary>
        public string ErrorMessage
        {
            get
            {
                return _errorMessage;
            }
            set
            {
                _errorMessage = value;
                NotifyOfPropertyChange(() => ErrorMessage);
            }
        }

        /// <summary>
        /// Every numeric property carries [Required], but the setter itself never rejects input;
        /// empty or unparseable text simply becomes 0. The pattern below repeats for all thirty
        /// properties.
        /// </summary>
        [Required]
        public string Period1
        {
            get
            {
                return _period1.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                // Resets the value before parsing, so a failed parse leaves 0 and not the previous
                // number. TryParse also writes 0 to its out argument when it fails.
                _period1 = 0;
                // The result of TryParse is ignored. For example, "abc", "" or null all store 0,
                // while " -2.5 " stores -2.5 because Float allows the surrounding spaces and the
                // sign.
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _period1);
                // The notification fires even when the value has not changed. The view then
                // rereads the getter and shows the normalized text, so "abc" is replaced by "0"
                // and "1e-3" by "0.001".
                NotifyOfPropertyChange(() => Period1);
            }
        }

        [Required]
        public string Period2
        {
            get
            {
                return _period2.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _period2 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _period2);
                NotifyOfPropertyChange(() => Period2);
            }
        }

        [Required]
        public string Age1
        {
            get
            {
                return _age1.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age1 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age1);
                NotifyOfPropertyChange(() => Age1);
            }
        }

        [Required]
        public string Age2
        {
            get
            {
                return _age2.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age2 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age2);
                NotifyOfPropertyChange(() => Age2);
            }
        }

        [Required]
        public string Age3
        {
            get
            {
                return _age3.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age3 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age3);
                NotifyOfPropertyChange(() => Age3);
            }
        }

        [Required]
        public string Age4
        {
            get
            {
                return _age4.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age4 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age4);
                NotifyOfPropertyChange(() => Age4);
            }
        }

        [Required]
        public string Age5
        {
            get
            {
                return _age5.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age5 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age5);
                NotifyOfPropertyChange(() => Age5);
            }
        }

        [Required]
        public string Age6
        {
            get
            {
                return _age6.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age6 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age6);
                NotifyOfPropertyChange(() => Age6);
            }
        }

        [Required]
        public string Age7
        {
            get
            {
                return _age7.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age7 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age7);
                NotifyOfPropertyChange(() => Age7);
            }
        }

        [Required]
        public string Age8
        {
            get
            {
                return _age8.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age8 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age8);
                NotifyOfPropertyChange(() => Age8);
            }
        }

        [Required]
        public string Age9
        {
            get
            {
                return _age9.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age9 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age9);
                NotifyOfPropertyChange(() => Age9);
            }
        }

        [Required]
        public string Age10
        {
            get
            {
                return _age10.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age10 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age10);
                NotifyOfPropertyChange(() => Age10);
            }
        }

        [Required]
        public string Age11
        {
            get
            {
                return _age11.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _age11 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _age11);
                NotifyOfPropertyChange(() => Age11);
            }
        }

        /// <summary>
        /// The same parse-or-zero pattern applies to this and the other count-like values; they are
        /// stored and saved as doubles like the rest.
        /// </summary>
        [Required]
        public string IsBirth
        {
            get
            {
                return _birth.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _birth = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _birth);
                NotifyOfPropertyChange(() => IsBirth);
            }
        }

        [Required]
        public string BirthNumber
        {
            get
            {
                return _numBirth.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _numBirth = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _numBirth);
                NotifyOfPropertyChange(() => BirthNumber);
            }
        }

        [Required]
        public string Bbd
        {
            get
            {
                return _bbd.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _bbd = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _bbd);
                NotifyOfPropertyChange(() => Bbd);
            }
        }

        [Required]
        public string FhBc
        {
            get
            {
                return _fhbc.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _fhbc = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _fhbc);
                NotifyOfPropertyChange(() => FhBc);
            }
        }

        [Required]
        public string Menarche1
        {
            get
            {
                return _menarche1.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _menarche1 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _menarche1);
                NotifyOfPropertyChange(() => Menarche1);
            }
        }

        [Required]
        public string Menarche2
        {
            get
            {
                return _menarche2.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _menarche2 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _menarche2);
                NotifyOfPropertyChange(() => Menarche2);
            }
        }

        [Required]
        public string Menarche3
        {
            get
            {
                return _menarche3.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _menarche3 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _menarche3);
                NotifyOfPropertyChange(() => Menarche3);
            }
        }

        [Required]
        public string Menarche4
        {
            get
            {
                return _menarche4.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _menarche4 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _menarche4);
                NotifyOfPropertyChange(() => Menarche4);
            }
        }

        [Required]
        public string Menarche5
        {
            get
            {
                return _menarche5.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _menarche5 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _menarche5);
                NotifyOfPropertyChange(() => Menarche5);
            }
        }

        [Required]
        public string Menarche6
        {
            get
            {
                return _menarche6.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _menarche6 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _menarche6);
                NotifyOfPropertyChange(() => Menarche6);
            }
        }

        [Required]
        public string Breastfeed
        {
            get
            {
                return _durationBreastfeed.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _durationBreastfeed = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _durationBreastfeed);
                NotifyOfPropertyChange(() => Breastfeed);
            }
        }

        [Required]
        public string YourHeight
        {
            get
            {
                return _height.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _height = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _height);
                NotifyOfPropertyChange(() => YourHeight);
            }
        }

        [Required]
        public string Bmi1
        {
            get
            {
                return _bmi1.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _bmi1 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _bmi1);
                NotifyOfPropertyChange(() => Bmi1);
            }
        }

        [Required]
        public string Bmi2
        {
            get
            {
                return _bmi2.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _bmi2 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _bmi2);
                NotifyOfPropertyChange(() => Bmi2);
            }
        }

        [Required]
        public string Bmi3
        {
            get
            {
                return _bmi3.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _bmi3 = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _bmi3);
                NotifyOfPropertyChange(() => Bmi3);
            }
        }

        [Required]
        public string Alcohol
        {
            get
            {
                return _alcohol.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _alcohol = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _alcohol);
                NotifyOfPropertyChange(() => Alcohol);
            }
        }

        /// <summary>
        /// Intercept follows the same string-to-double pattern and is copied and saved together
        /// with the other twenty-nine coefficients.
        /// </summary>
        [Required]
        public string Intercept
        {
            get
            {
                return _intercept.ToString(CultureInfo.InvariantCulture);
            }
            set
            {
                _intercept = 0;
                double.TryParse(value, ParseStyles, CultureInfo.InvariantCulture, out _intercept);
                NotifyOfPropertyChange(() => Intercept);
            }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Saves the current edits over the set named by SelectedBetaSetName. It sends the
        /// already-parsed fields, so any text that failed to parse is saved as 0.
        /// </summary>
        public void UpdateBetaDataValues()
        {
            // The set is fetched again by name from the same repository that will save it. The
            // edits are written onto the object it returns, and no other object is handed to
            // SaveChanges.
            var model = _repo.GetBetaBySet(SelectedBetaSetName);
            // Each of the thirty fields maps one-to-one onto a model property. Adding a
            // coefficient requires a field, a string property, a line in GetBetaData and a line
            // here; if this line is left out, the new value is shown but never saved.
            model.Period1 = _period1;
            model.Period2 = _period2;
            model.Age_G1 = _age1;
            model.Age_G2 = _age2;
            model.Age_G3 = _age3;
            model.Age_G4 = _age4;
            model.Age_G5 = _age5;
            model.Age_G6 = _age6;
            model.Age_G7 = _age7;
            model.Age_G8 = _age8;
            model.Age_G9 = _age9;
            model.Age_G10 = _age10;
            model.Age_G11 = _age11;
            model.IsBirth = _birth;
            model.BirthNumber = _numBirth;
            model.BBD = _bbd;
            model.FH_BC = _fhbc;
            model.Menarche1 = _menarche1;
            model.Menarche2 = _menarche2;
            model.Menarche3 = _menarche3;
            model.Menarche4 = _menarche4;
            model.Menarche5 = _menarche5;
            model.Menarche6 = _menarche6;
            model.Breastfeed = _durationBreastfeed;
            model.Height = _height;
            model.BMI1 = _bmi1;
            model.BMI2 = _bmi2;
            model.BMI3 = _bmi3;
            model.Alcohol = _alcohol;
            model.Intercept = _intercept;
            
            // Only the save and the close are guarded. An exception from GetBetaBySet above is not
            // caught here.
            try
            {
                _repo.SaveChanges();
                // The screen closes only after SaveChanges returns. If the save throws, TryClose
                // is skipped and the user keeps their edits on screen.
                TryClose();
            }
            catch (Exception)
            {
                // Any exception type produces the same fixed message, and the exception details
                // are not kept. The screen stays open so the user can retry.
                ErrorMessage = "Error saving Beta values, please try again.";
            }
        }

        /// <summary>
        /// Closes without saving. Edits live only in this view model's fields until
        /// UpdateBetaDataValues runs, so they are dropped.
        /// </summary>
        public void CloseBetaValues()
        {
            TryClose();
        }

        /// <summary>
        /// Loads one named set and pushes each value through its string setter. Each double is
        /// formatted with the invariant culture and then parsed back by the same culture, so the
        /// round trip does not depend on the user's regional settings.
        /// </summary>
        private void GetBetaData(string betaSetName)
        {
            // The object returned is not null-checked, so every lookup made here assumes the
            // repository returns a set for the given name.
            var betas = _repo.GetBetaBySet(betaSetName);

            // Assigning to the property rather than the field raises the change notification that
            // updates the bound text box.
            Period1 = betas.Period1.ToString(CultureInfo.InvariantCulture);
            Period2 = betas.Period2.ToString(CultureInfo.InvariantCulture);
            Age1 = betas.Age_G1.ToString(CultureInfo.InvariantCulture);
            Age2 = betas.Age_G2.ToString(CultureInfo.InvariantCulture);
            Age3 = betas.Age_G3.ToString(CultureInfo.InvariantCulture);
            Age4 = betas.Age_G4.ToString(CultureInfo.InvariantCulture);
            Age5 = betas.Age_G5.ToString(CultureInfo.InvariantCulture);
            Age6 = betas.Age_G6.ToString(CultureInfo.InvariantCulture);
            Age7 = betas.Age_G7.ToString(CultureInfo.InvariantCulture);
            Age8 = betas.Age_G8.ToString(CultureInfo.InvariantCulture);
            Age9 = betas.Age_G9.ToString(CultureInfo.InvariantCulture);
            Age10 = betas.Age_G10.ToString(CultureInfo.InvariantCulture);
            Age11 = betas.Age_G11.ToString(CultureInfo.InvariantCulture);
            IsBirth = betas.IsBirth.ToString(CultureInfo.InvariantCulture);
            BirthNumber = betas.BirthNumber.ToString(CultureInfo.InvariantCulture);
            Bbd = betas.BBD.ToString(CultureInfo.InvariantCulture);
            FhBc = betas.FH_BC.ToString(CultureInfo.InvariantCulture);
            Menarche1 = betas.Menarche1.ToString(CultureInfo.InvariantCulture);
            Menarche2 = betas.Menarche2.ToString(CultureInfo.InvariantCulture);
            Menarche3 = betas.Menarche3.ToString(CultureInfo.InvariantCulture);
            Menarche4 = betas.Menarche4.ToString(CultureInfo.InvariantCulture);
            Menarche5 = betas.Menarche5.ToString(CultureInfo.InvariantCulture);
            Menarche6 = betas.Menarche6.ToString(CultureInfo.InvariantCulture);
            Breastfeed = betas.Breastfeed.ToString(CultureInfo.InvariantCulture);
            YourHeight = betas.Height.ToString(CultureInfo.InvariantCulture);
            Bmi1 = betas.BMI1.ToString(CultureInfo.InvariantCulture);
            Bmi2 = betas.BMI2.ToString(CultureInfo.InvariantCulture);
            Bmi3 = betas.BMI3.ToString(CultureInfo.InvariantCulture);
            Alcohol = betas.Alcohol.ToString(CultureInfo.InvariantCulture);
            Intercept = betas.Intercept.ToString(CultureInfo.InvariantCulture);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Standard dispose pattern: the public method releases managed resources and tells the
        /// garbage collector that no finalizer work is left for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// When disposing is false, nothing is released. Derived classes can override this method
        /// to free their own resources and then call the base implementation.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Releases the repository created by the field initializer. After this call, loads
                // and saves through this view model can no longer rely on it.
                _repo.Dispose();
            }
        }

        #endregion
    }
}
