/*
 * A Caliburn.Micro screen for viewing and editing the P values of the "Default" data set, where
 * each item is found by its lower-cased Name and its index I. The constructor loads the set
 * through its own Repository and copies each P into a private double field. Each string property
 * formats its field with the invariant culture, parses edits back into it and raises a change
 * notification. UpdateDateSet reads the set again, writes every field onto its item, saves, starts
 * a background refresh that publishes "Refreshing" and "Refreshed" through the event aggregator,
 * and closes the screen. The repository lives as long as the view model and is released by
 * Dispose.
 */
using Caliburn.Micro;
using RiskPredictionModel.Common;
using RiskPredictionModel.Common.Data;
using System;
using System.Windows;
using System.Linq;
using System.Windows.Controls;
using RiskPredictionModel.Common.Models;
using System.Globalization;
using System.Threading.Tasks;

namespace RiskPredictionModel.WPF.ViewModels {
  /// <summary>
  /// Holds 49 editable values in total: menarche 0–6, bmi 0–3, bbd 0–1, fhbc 0–1, alcohol 0–1,
  /// birth 0–1, birthnumber 0–14 and breastfeed 0–14. Each value has its own field and string
  /// property, and the constructor and UpdateDateSet both depend on every one of these name/index
  /// pairs existing.
  /// </summary>
  public class DateSetViewModel : Screen, IDisposable {
    /// <summary>
    /// Created once per instance and used by both the constructor and UpdateDateSet. It is disposed
    /// only through Dispose(bool), so the view model owns it for its whole life.
    /// </summary>
    readonly Repository _repo = new Repository();

    /// <summary>
    /// Supplied by the caller. It is used only by the background refresh in UpdateDateSet to
    /// publish its two status strings.
    /// </summary>
    readonly IEventAggregator _events;

    public DateSetViewModel(IEventAggregator events) {
      _events = events;

      // Caliburn.Micro's Screen exposes this as the screen's display name.
      DisplayName = "Risk Prediction Model";

      // ToList runs the query once, so each of the 49 First calls below scans the same in-memory
      // list instead of querying the repository again.
      var list = _repo.GetDataSetItemsBySetName("Default").ToList();

      // First throws InvalidOperationException when nothing matches, so a Default set missing any
      // name/index pair makes construction fail. Names are compared after ToLower, so "Menarche"
      // and "MENARCHE" both match. If there are duplicate pairs, the first one in list order wins.
      // The fields are assigned directly rather than through the properties, so no change
      // notification is raised during construction.
      _menarche0 = list.First(x => x.Name.ToLower() == "menarche" && x.I == 0).P;
      _menarche1 = list.First(x => x.Name.ToLower() == "menarche" && x.I == 1).P;
      _menarche2 = list.First(x => x.Name.ToLower() == "menarche" && x.I == 2).P;
      _menarche3 = list.First(x => x.Name.ToLower() == "menarche" && x.I == 3).P;
      _menarche4 = list.First(x => x.Name.ToLower() == "menarche" && x.I == 4).P;
      _menarche5 = list.First(x => x.Name.ToLower() == "menarche" && x.I == 5).P;
      _menarche6 = list.First(x => x.Name.ToLower() == "menarche" && x.I == 6).P;
      // Four bmi items, indexes 0 to 3.
      _bmi0 = list.First(x => x.Name.ToLower() == "bmi" && x.I == 0).P;
      _bmi1 = list.First(x => x.Name.ToLower() == "bmi" && x.I == 1).P;
      _bmi2 = list.First(x => x.Name.ToLower() == "bmi" && x.I == 2).P;
      _bmi3 = list.First(x => x.Name.ToLower() == "bmi" && x.I == 3).P;
      // The bbd, fhbc, alcohol and birth groups each have two items, indexes 0 and 1.
      _bbd0 = list.First(x => x.Name.ToLower() == "bbd" && x.I == 0).P;
      _bbd1 = list.First(x => x.Name.ToLower() == "bbd" && x.I == 1).P;
      _fhbc0 = list.First(x => x.Name.ToLower() == "fhbc" && x.I == 0).P;
      _fhbc1 = list.First(x => x.Name.ToLower() == "fhbc" && x.I == 1).P;
      _alcohol0 = list.First(x => x.Name.ToLower() == "alcohol" && x.I == 0).P;
      _alcohol1 = list.First(x => x.Name.ToLower() == "alcohol" && x.I == 1).P;
      _birth0 = list.First(x => x.Name.ToLower() == "birth" && x.I == 0).P;
      _birth1 = list.First(x => x.Name.ToLower() == "birth" && x.I == 1).P;
      // Fifteen birthnumber items, indexes 0 to 14. Each feeds one of the BirthNum0 to BirthNum14
      // properties.
      _birthNum0 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 0).P;
      _birthNum1 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 1).P;
      _birthNum2 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 2).P;
      _birthNum3 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 3).P;
      _birthNum4 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 4).P;
      _birthNum5 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 5).P;
      _birthNum6 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 6).P;
      _birthNum7 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 7).P;
      _birthNum8 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 8).P;
      _birthNum9 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 9).P;
      _birthNum10 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 10).P;
      _birthNum11 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 11).P;
      _birthNum12 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 12).P;
      _birthNum13 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 13).P;
      _birthNum14 = list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 14).P;
      // Fifteen breastfeed items, indexes 0 to 14. Each feeds one of the Breastfeed0 to
      // Breastfeed14 properties.
      _breastfeed0 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 0).P;
      _breastfeed1 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 1).P;
      _breastfeed2 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 2).P;
      _breastfeed3 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 3).P;
      _breastfeed4 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 4).P;
      _breastfeed5 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 5).P;
      _breastfeed6 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 6).P;
      _breastfeed7 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 7).P;
      _breastfeed8 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 8).P;
      _breastfeed9 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 9).P;
      _breastfeed10 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 10).P;
      _breastfeed11 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 11).P;
      _breastfeed12 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 12).P;
      _breastfeed13 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 13).P;
      _breastfeed14 = list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 14).P;
    }

    /// <summary>
    /// Read-only caption texts taken from the RiskPredictionModelResources resource class, one for
    /// each group of values.
    /// </summary>
    public string MenarcheLabel => RiskPredictionModelResources.Menarche;

    public string BmiLabel => RiskPredictionModelResources.BMI;

    public string BbdLabel => RiskPredictionModelResources.BBD;

    public string FhbcLabel => RiskPredictionModelResources.FHBC;

    public string AlcoholLabel => RiskPredictionModelResources.Alcohol;

    public string BirthLabel => RiskPredictionModelResources.Birth;

    public string BirthNumLabel => RiskPredictionModelResources.BirthNum;

    public string BreastfeedLabel => RiskPredictionModelResources.DurationBreastfeed;

    /// <summary>
    /// Holds the numeric value behind Menarche0. The view only sees it as text through the
    /// property.
    /// </summary>
    private double _menarche0;

    /// <summary>
    /// The getter formats with the invariant culture, so 0.25 is shown as "0.25" even where the
    /// user's locale uses a decimal comma.
    /// </summary>
    public string Menarche0 {
      get { return _menarche0.ToString(CultureInfo.InvariantCulture); }
      set {
        // Text that does not parse, including null or empty text, leaves the field at 0, and the
        // box then shows "0". NumberStyles.Float allows a sign, a decimal point and an exponent
        // but no thousands separators. For example, "1e-3" becomes 0.001, while "1,5" fails and
        // becomes 0.
        _menarche0 = 0.0;
        // The text is read with the invariant culture, as the getter writes it.
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _menarche0);
        // Raising the notification lets the binding read the formatted text back. For example,
        // "0.50" typed by the user is then displayed as "0.5".
        NotifyOfPropertyChange(() => Menarche0);
      }
    }

    private double _menarche1;

    public string Menarche1 {
      get { return _menarche1.ToString(CultureInfo.InvariantCulture); }
      set {
        _menarche1 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _menarche1);
        NotifyOfPropertyChange(() => Menarche1);
      }
    }

    private double _menarche2;

    public string Menarche2 {
      get { return _menarche2.ToString(CultureInfo.InvariantCulture); }
      set {
        _menarche2 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _menarche2);
        NotifyOfPropertyChange(() => Menarche2);
      }
    }

    private double _menarche3;

    public string Menarche3 {
      get { return _menarche3.ToString(CultureInfo.InvariantCulture); }
      set {
        _menarche3 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _menarche3);
        NotifyOfPropertyChange(() => Menarche3);
      }
    }

    private double _menarche4;

    public string Menarche4 {
      get { return _menarche4.ToString(CultureInfo.InvariantCulture); }
      set {
        _menarche4 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _menarche4);
        NotifyOfPropertyChange(() => Menarche4);
      }
    }

    private double _menarche5;

    public string Menarche5 {
      get { return _menarche5.ToString(CultureInfo.InvariantCulture); }
      set {
        _menarche5 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _menarche5);
        NotifyOfPropertyChange(() => Menarche5);
      }
    }

    private double _menarche6;

    public string Menarche6 {
      get { return _menarche6.ToString(CultureInfo.InvariantCulture); }
      set {
        _menarche6 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _menarche6);
        NotifyOfPropertyChange(() => Menarche6);
      }
    }


    private double _bmi0;

    public string Bmi0 {
      get { return _bmi0.ToString(CultureInfo.InvariantCulture); }
      set {
        _bmi0 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _bmi0);
        NotifyOfPropertyChange(() => Bmi0);
      }
    }

    private double _bmi1;

    public string Bmi1 {
      get { return _bmi1.ToString(CultureInfo.InvariantCulture); }
      set {
        _bmi1 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _bmi1);
        NotifyOfPropertyChange(() => Bmi1);
      }
    }

    private double _bmi2;

    public string Bmi2 {
      get { return _bmi2.ToString(CultureInfo.InvariantCulture); }
      set {
        _bmi2 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _bmi2);
        NotifyOfPropertyChange(() => Bmi2);
      }
    }

    private double _bmi3;

    public string Bmi3 {
      get { return _bmi3.ToString(CultureInfo.InvariantCulture); }
      set {
        _bmi3 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _bmi3);
        NotifyOfPropertyChange(() => Bmi3);
      }
    }

    /// <summary>
    /// Bbd0 and Bbd1 map to the bbd items with I 0 and 1.
    /// </summary>
    private double _bbd0;

    public string Bbd0 {
      get { return _bbd0.ToString(CultureInfo.InvariantCulture); }
      set {
        _bbd0 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _bbd0);
        NotifyOfPropertyChange(() => Bbd0);
      }
    }

    private double _bbd1;

    public string Bbd1 {
      get { return _bbd1.ToString(CultureInfo.InvariantCulture); }
      set {
        _bbd1 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _bbd1);
        NotifyOfPropertyChange(() => Bbd1);
      }
    }

    /// <summary>
    /// Fhbc0 and Fhbc1 map to the fhbc items with I 0 and 1.
    /// </summary>
    private double _fhbc0;

    public string Fhbc0 {
      get { return _fhbc0.ToString(CultureInfo.InvariantCulture); }
      set {
        _fhbc0 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _fhbc0);
        NotifyOfPropertyChange(() => Fhbc0);
      }
    }

    private double _fhbc1;

    public string Fhbc1 {
      get { return _fhbc1.ToString(CultureInfo.InvariantCulture); }
      set {
        _fhbc1 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _fhbc1);
        NotifyOfPropertyChange(() => Fhbc1);
      }
    }

    /// <summary>
    /// Alcohol0 and Alcohol1 map to the alcohol items with I 0 and 1.
    /// </summary>
    private double _alcohol0;

    public string Alcohol0 {
      get { return _alcohol0.ToString(CultureInfo.InvariantCulture); }
      set {
        _alcohol0 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _alcohol0);
        NotifyOfPropertyChange(() => Alcohol0);
      }
    }

    private double _alcohol1;

    public string Alcohol1 {
      get { return _alcohol1.ToString(CultureInfo.InvariantCulture); }
      set {
        _alcohol1 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _alcohol1);
        NotifyOfPropertyChange(() => Alcohol1);
      }
    }

    /// <summary>
    /// Birth0 and Birth1 map to the birth items with I 0 and 1. They are separate from the
    /// birthnumber group that follows.
    /// </summary>
    private double _birth0;

    public string Birth0 {
      get { return _birth0.ToString(CultureInfo.InvariantCulture); }
      set {
        _birth0 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birth0);
        NotifyOfPropertyChange(() => Birth0);
      }
    }

    private double _birth1;

    public string Birth1 {
      get { return _birth1.ToString(CultureInfo.InvariantCulture); }
      set {
        _birth1 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birth1);
        NotifyOfPropertyChange(() => Birth1);
      }
    }

    /// <summary>
    /// BirthNum0 to BirthNum14 store values for the items named "birthnumber", not "birthnum".
    /// Their lookups use that full lower-case name.
    /// </summary>
    private double _birthNum0;

    public string BirthNum0 {
      get { return _birthNum0.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum0 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum0);
        NotifyOfPropertyChange(() => BirthNum0);
      }
    }

    private double _birthNum1;

    public string BirthNum1 {
      get { return _birthNum1.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum1 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum1);
        NotifyOfPropertyChange(() => BirthNum1);
      }
    }

    private double _birthNum2;

    public string BirthNum2 {
      get { return _birthNum2.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum2 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum2);
        NotifyOfPropertyChange(() => BirthNum2);
      }
    }

    private double _birthNum3;

    public string BirthNum3 {
      get { return _birthNum3.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum3 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum3);
        NotifyOfPropertyChange(() => BirthNum3);
      }
    }

    private double _birthNum4;

    public string BirthNum4 {
      get { return _birthNum4.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum4 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum4);
        NotifyOfPropertyChange(() => BirthNum4);
      }
    }

    private double _birthNum5;

    public string BirthNum5 {
      get { return _birthNum5.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum5 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum5);
        NotifyOfPropertyChange(() => BirthNum5);
      }
    }

    private double _birthNum6;

    public string BirthNum6 {
      get { return _birthNum6.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum6 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum6);
        NotifyOfPropertyChange(() => BirthNum6);
      }
    }

    private double _birthNum7;

    public string BirthNum7 {
      get { return _birthNum7.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum7 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum7);
        NotifyOfPropertyChange(() => BirthNum7);
      }
    }

    private double _birthNum8;

    public string BirthNum8 {
      get { return _birthNum8.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum8 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum8);
        NotifyOfPropertyChange(() => BirthNum8);
      }
    }

    private double _birthNum9;

    public string BirthNum9 {
      get { return _birthNum9.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum9 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum9);
        NotifyOfPropertyChange(() => BirthNum9);
      }
    }

    private double _birthNum10;

    public string BirthNum10 {
      get { return _birthNum10.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum10 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum10);
        NotifyOfPropertyChange(() => BirthNum10);
      }
    }

    private double _birthNum11;

    public string BirthNum11 {
      get { return _birthNum11.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum11 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum11);
        NotifyOfPropertyChange(() => BirthNum11);
      }
    }

    private double _birthNum12;

    public string BirthNum12 {
      get { return _birthNum12.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum12 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum12);
        NotifyOfPropertyChange(() => BirthNum12);
      }
    }

    private double _birthNum13;

    public string BirthNum13 {
      get { return _birthNum13.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum13 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum13);
        NotifyOfPropertyChange(() => BirthNum13);
      }
    }

    private double _birthNum14;

    public string BirthNum14 {
      get { return _birthNum14.ToString(CultureInfo.InvariantCulture); }
      set {
        _birthNum14 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _birthNum14);
        NotifyOfPropertyChange(() => BirthNum14);
      }
    }

    private double _breastfeed0;

    public string Breastfeed0 {
      get { return _breastfeed0.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed0 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed0);
        NotifyOfPropertyChange(() => Breastfeed0);
      }
    }

    private double _breastfeed1;

    public string Breastfeed1 {
      get { return _breastfeed1.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed1 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed1);
        NotifyOfPropertyChange(() => Breastfeed1);
      }
    }

    private double _breastfeed2;

    public string Breastfeed2 {
      get { return _breastfeed2.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed2 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed2);
        NotifyOfPropertyChange(() => Breastfeed2);
      }
    }

    private double _breastfeed3;

    public string Breastfeed3 {
      get { return _breastfeed3.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed3 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed3);
        NotifyOfPropertyChange(() => Breastfeed3);
      }
    }

    private double _breastfeed4;

    public string Breastfeed4 {
      get { return _breastfeed4.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed4 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed4);
        NotifyOfPropertyChange(() => Breastfeed4);
      }
    }

    private double _breastfeed5;

    public string Breastfeed5 {
      get { return _breastfeed5.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed5 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed5);
        NotifyOfPropertyChange(() => Breastfeed5);
      }
    }

    private double _breastfeed6;

    public string Breastfeed6 {
      get { return _breastfeed6.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed6 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed6);
        NotifyOfPropertyChange(() => Breastfeed6);
      }
    }

    private double _breastfeed7;

    public string Breastfeed7 {
      get { return _breastfeed7.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed7 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed7);
        NotifyOfPropertyChange(() => Breastfeed7);
      }
    }

    private double _breastfeed8;

    public string Breastfeed8 {
      get { return _breastfeed8.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed8 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed8);
        NotifyOfPropertyChange(() => Breastfeed8);
      }
    }

    private double _breastfeed9;

    public string Breastfeed9 {
      get { return _breastfeed9.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed9 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed9);
        NotifyOfPropertyChange(() => Breastfeed9);
      }
    }

    private double _breastfeed10;

    public string Breastfeed10 {
      get { return _breastfeed10.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed10 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed10);
        NotifyOfPropertyChange(() => Breastfeed10);
      }
    }

    private double _breastfeed11;

    public string Breastfeed11 {
      get { return _breastfeed11.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed11 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed11);
        NotifyOfPropertyChange(() => Breastfeed11);
      }
    }

    private double _breastfeed12;

    public string Breastfeed12 {
      get { return _breastfeed12.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed12 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed12);
        NotifyOfPropertyChange(() => Breastfeed12);
      }
    }

    private double _breastfeed13;

    public string Breastfeed13 {
      get { return _breastfeed13.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed13 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed13);
        NotifyOfPropertyChange(() => Breastfeed13);
      }
    }

    private double _breastfeed14;

    public string Breastfeed14 {
      get { return _breastfeed14.ToString(CultureInfo.InvariantCulture); }
      set {
        _breastfeed14 = 0.0;
        double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out _breastfeed14);
        NotifyOfPropertyChange(() => Breastfeed14);
      }
    }

    /// <summary>
    /// Updates the database with the new values.
    /// </summary>
    public void UpdateDateSet() {
      // The set is read again here rather than reusing the constructor's list, and the edited
      // fields are copied onto the newly loaded items before SaveChanges. These lookups sit
      // outside the try block, so a missing name/index pair throws to the caller of UpdateDateSet.
      var list = _repo.GetDataSetItemsBySetName("Default").ToList();

      // Each assignment writes a field into the matching item's P. Values are stored exactly as
      // parsed, so any box whose text failed to parse saves 0.
      list.First(x => x.Name.ToLower() == "menarche" && x.I == 0).P = _menarche0;
      list.First(x => x.Name.ToLower() == "menarche" && x.I == 1).P = _menarche1;
      list.First(x => x.Name.ToLower() == "menarche" && x.I == 2).P = _menarche2;
      list.First(x => x.Name.ToLower() == "menarche" && x.I == 3).P = _menarche3;
      list.First(x => x.Name.ToLower() == "menarche" && x.I == 4).P = _menarche4;
      list.First(x => x.Name.ToLower() == "menarche" && x.I == 5).P = _menarche5;
      list.First(x => x.Name.ToLower() == "menarche" && x.I == 6).P = _menarche6;
      list.First(x => x.Name.ToLower() == "bmi" && x.I == 0).P = _bmi0;
      list.First(x => x.Name.ToLower() == "bmi" && x.I == 1).P = _bmi1;
      list.First(x => x.Name.ToLower() == "bmi" && x.I == 2).P = _bmi2;
      list.First(x => x.Name.ToLower() == "bmi" && x.I == 3).P = _bmi3;
      list.First(x => x.Name.ToLower() == "bbd" && x.I == 0).P = _bbd0;
      list.First(x => x.Name.ToLower() == "bbd" && x.I == 1).P = _bbd1;
      list.First(x => x.Name.ToLower() == "fhbc" && x.I == 0).P = _fhbc0;
      list.First(x => x.Name.ToLower() == "fhbc" && x.I == 1).P = _fhbc1;
      list.First(x => x.Name.ToLower() == "alcohol" && x.I == 0).P = _alcohol0;
      list.First(x => x.Name.ToLower() == "alcohol" && x.I == 1).P = _alcohol1;
      list.First(x => x.Name.ToLower() == "birth" && x.I == 0).P = _birth0;
      list.First(x => x.Name.ToLower() == "birth" && x.I == 1).P = _birth1;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 0).P = _birthNum0;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 1).P = _birthNum1;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 2).P = _birthNum2;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 3).P = _birthNum3;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 4).P = _birthNum4;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 5).P = _birthNum5;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 6).P = _birthNum6;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 7).P = _birthNum7;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 8).P = _birthNum8;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 9).P = _birthNum9;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 10).P = _birthNum10;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 11).P = _birthNum11;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 12).P = _birthNum12;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 13).P = _birthNum13;
      list.First(x => x.Name.ToLower() == "birthnumber" && x.I == 14).P = _birthNum14;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 0).P = _breastfeed0;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 1).P = _breastfeed1;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 2).P = _breastfeed2;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 3).P = _breastfeed3;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 4).P = _breastfeed4;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 5).P = _breastfeed5;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 6).P = _breastfeed6;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 7).P = _breastfeed7;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 8).P = _breastfeed8;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 9).P = _breastfeed9;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 10).P = _breastfeed10;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 11).P = _breastfeed11;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 12).P = _breastfeed12;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 13).P = _breastfeed13;
      list.First(x => x.Name.ToLower() == "breastfeed" && x.I == 14).P = _breastfeed14;

      // If SaveChanges or anything after it throws, the empty catch discards the exception. In
      // that case the screen stays open, and when the save itself fails no refresh is started.
      try {
        _repo.SaveChanges();
        // The refresh runs on a thread-pool thread and is not awaited, so TryClose runs at once
        // and the screen can close before the refresh finishes. Exceptions thrown inside the task
        // are not seen by the surrounding catch.
        Task.Run(() => {
          var dataService = new DataService();
          // PublishOnUIThread sends each status string to subscribers on the UI thread even though
          // this code runs in the background. If RefreshMissingData throws, "Refreshed" is never
          // published.
          _events.PublishOnUIThread("Refreshing");
          dataService.RefreshMissingData();
          _events.PublishOnUIThread("Refreshed");
        });
        // Closes the screen straight after a successful save, without waiting for the background
        // refresh.
        TryClose();
      }
      catch (Exception) {
      }
    }

    /// <summary>
    /// Closes without writing anything back. Edits kept only in the fields are lost, because
    /// UpdateDateSet is the only place that copies them onto the data set.
    /// </summary>
    public void CloseDataSet() {
      TryClose();
    }

    /// <summary>
    /// Public entry point of the dispose pattern. It runs the disposing path and tells the garbage
    /// collector that no finalization is needed for this object.
    /// </summary>
    public void Dispose() {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Do disposable operations here
    /// </summary>
    /// <param name="disposing"></param>
    protected virtual void Dispose(bool disposing) {
      // The repository is released only when disposing is true. A derived class can override this
      // method to release its own resources as well.
      if (disposing)
        _repo.Dispose();
    }
  }
}
