/*
 * A view model that copies one gauge's peak-value and orange and red warning options into bindable
 * properties and back. The constructor fills ValuesList with the available info values, then calls
 * Read to load the gauge's options. Write pushes the edited state back into gauge.Options.
 * Selecting a different value changes the gauge's ValueId and reloads through Read, which
 * overwrites any unwritten edits.
 */
using Invent.Info;
using Invent.Gauges;
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using Xamarin.Forms.Xaml;

namespace dash_v3.Pages
{
  [XamlCompilation(XamlCompilationOptions.Compile)]
  public partial class GaugeSettingsVM : ObservableObject
  {
    private readonly IGauge gauge;

    [ObservableProperty]
    private bool warningOrangeEnabled;

    [ObservableProperty]
    private bool warningOrangeCompareUp;

    /// <summary>
    /// A plain field, so it raises no change notification; Read formats WarningOrangeText from it,
    /// and Write stores this field rather than the text.
    /// </summary>
    public double WarningOrangeValue;

    [ObservableProperty]
    private string warningOrangeText = "";

    [ObservableProperty]
    private bool warningRedEnabled;

    [ObservableProperty]
    private bool warningRedCompareUp;

    public double WarningRedValue;

    [ObservableProperty]
    private string warningRedText = "";

    public ObservableCollection<InfoVal> ValuesList { get; set; } = new ObservableCollection<InfoVal>();

    public InfoVal SelectedValue
    {
      // Yields null when there is no gauge or no value source.
      get { return gauge?.ValuesSource?[gauge.ValueId]; }
      set 
      {
        InfoValues Values = gauge.ValuesSource;
        if (value == null || Values == null) return;
        // Only a value that differs from the current one and belongs to the source changes
        // ValueId; anything else is ignored.
        if ((Values[gauge.ValueId] != value) && Values.ContainsValue(value))
        {
          gauge.ValueId = Values.IdFromValue(value);
          Read();
        }
      }
    }

    [ObservableProperty]
    private bool showPeakValue;

    public GaugeSettingsVM(IGauge SourceGauge)
    {
      gauge = SourceGauge;
      // Only values marked available are offered for selection.
      App.Invent.InfoValues.ForEach(x =>
      {
        if (x.Value.IsAvailable) ValuesList.Add(x.Value);
      });
      
      Read();
    }
    
    public void Read()
    {
      ShowPeakValue = gauge.Options.ShowPeakValue;

      WarningOrangeEnabled = gauge.Options.WarningOrange.Enabled;
      WarningOrangeCompareUp = gauge.Options.WarningOrange.CompareUp;
      WarningOrangeValue = gauge.Options.WarningOrange.Treshold;
      WarningOrangeText = WarningOrangeValue.ToString();

      WarningRedEnabled = gauge.Options.WarningRed.Enabled;
      WarningRedCompareUp = gauge.Options.WarningRed.CompareUp;
      WarningRedValue = gauge.Options.WarningRed.Treshold;
      WarningRedText = WarningRedValue.ToString();
    }

    public void Write()
    {
      gauge.Options.ShowPeakValue = ShowPeakValue;

      gauge.Options.WarningOrange.Enabled = WarningOrangeEnabled;
      gauge.Options.WarningOrange.CompareUp = WarningOrangeCompareUp;
      gauge.Options.WarningOrange.Treshold = WarningOrangeValue;

      gauge.Options.WarningRed.Enabled = WarningRedEnabled;
      gauge.Options.WarningRed.CompareUp = WarningRedCompareUp;
      gauge.Options.WarningRed.Treshold = WarningRedValue;
    }
  }
}
