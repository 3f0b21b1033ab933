using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using DataModel;
using DataProvider;
using ModelView.Models;
using Utility;
using Utility.Helpers;

namespace MarketView;

/// <summary>
///     Abstract class représentant l'objet de selection d'indicateur de calcul et ses parametres associé
/// </summary>
internal abstract partial class IndicatorViewModelBase : ICustomTypeDescriptor, INotifyPropertyChanged
{
    /// <summary>
    /// The bounds of an indicator parameter that sets none: the sources hold no shared upper bound.
    /// </summary>
    private static readonly (string, string) minMaxIndicator = ("1", int.MaxValue.ToString(CultureInfo.InvariantCulture));
    private readonly int defaultMinValue = 1;
    private readonly int defaultMaxValue = minMaxIndicator.Item2.ToInt();
    protected ViewIndicator Host;

    public IndicatorViewModelBase(ViewIndicator viewObj)
    {
        this.Host = viewObj;
    }

    #region Custom Property Declaration

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    ///     Get the collection of properties for this class.
    ///     Here will construct dyanamically the collection of properties.
    /// </summary>
    /// <returns>PropertyDescriptorCollection</returns>
    public PropertyDescriptorCollection GetProperties()
    {
        //properties collection
        var pds = new PropertyDescriptorCollection(null);

        // The true flag skips this custom descriptor, so reading the real type's properties here
        // does not recurse back into GetProperties.
        foreach (PropertyDescriptor pd in TypeDescriptor.GetProperties(this,
                     true))
        {
            var newpd = FilterProperty(pd);
            if (newpd != null)
                pds.Add(newpd);
        }

        return pds;
    }

    /// <summary>
    /// Attribute filters are ignored, so callers always get the same filtered set.
    /// </summary>
    public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
    {
        return GetProperties();
    }

    public TypeConverter GetConverter()
    {
        return TypeDescriptor.GetConverter(this, true);
    }

    public EventDescriptorCollection GetEvents(Attribute[] attributes)
    {
        return TypeDescriptor.GetEvents(this, attributes, true);
    }

    EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
    {
        return TypeDescriptor.GetEvents(this, true);
    }

    public string GetComponentName()
    {
        return TypeDescriptor.GetComponentName(this, true);
    }

    public object GetPropertyOwner(PropertyDescriptor pd)
    {
        return this;
    }

    public AttributeCollection GetAttributes()
    {
        return TypeDescriptor.GetAttributes(this, true);
    }

    public object GetEditor(Type editorBaseType)
    {
        return TypeDescriptor.GetEditor(this, editorBaseType, true);
    }

    public PropertyDescriptor GetDefaultProperty()
    {
        return TypeDescriptor.GetDefaultProperty(this, true);
    }

    public EventDescriptor GetDefaultEvent()
    {
        return TypeDescriptor.GetDefaultEvent(this, true);
    }

    public string GetClassName()
    {
        return TypeDescriptor.GetClassName(this, true);
    }

    /// <summary>
    ///     Declancher l'événement PropertyChanged
    /// </summary>
    /// <param name="stPropName">Nom de la propriété modifiée</param>
    protected void OnPropertyChanged(string stPropName)
    {
        // No subscribers means nothing to raise.
        if (PropertyChanged == null)
            return;
        PropertyChanged(this, new PropertyChangedEventArgs(stPropName));
    }

    /// <summary>
    ///     Permet de customiser la Propriété selon le type d'Indicator
    /// </summary>
    protected virtual PropertyDescriptor FilterProperty(PropertyDescriptor descriptor)
    {
        // Tree-view hosts and hosts valid for their current view keep the descriptor unchanged;
        // any other host gets a copy marked not browsable.
        if (Host is TreeViewIndicator || Host.GetIsValidForView(Host.ViewModel))
            return descriptor;

        return TypeDescriptor.CreateProperty(GetType(), descriptor, new BrowsableAttribute(false));
    }

    #endregion

    /// <summary>
    ///     Permet de Récupérer les données deja enregistrer du XML est retourner en type int
    /// </summary>
    protected int GetIntParameter(string categoryName, int defaultVal = -1)
    {
        // SingleOrDefault throws if two parameters share the same category, so category names must
        // be unique per indicator.
        var info = Host.Indicator.GetIndicatorParameters().SingleOrDefault(p => p.Name == categoryName);
        if (info == null)
            return defaultVal;
        return info.ParameterValue.To<int>();
    }

    /// <summary>
    ///     Permet de Récupérer les données deja enregistrer du XML est retourner en type String
    /// </summary>
    protected virtual string GetStringParameter(string categoryName)
    {
        var info = Host.Indicator.GetIndicatorParameters().SingleOrDefault(p => p.Name == categoryName);
        if (info == null)
            return "";
        return info.ParameterValue;
    }

    /// <summary>
    ///     Permet de Récupérer les données deja enregistrer du XML est retourner en type Float
    /// </summary>
    protected float GetFloatParameter(string categoryName)
    {
        var info = Host.Indicator.GetIndicatorParameters().SingleOrDefault(p => p.Name == categoryName);
        // A missing category returns -1 rather than throwing.
        if (info == null)
            return -1;
        return (float)Convert.ToDouble(info.ParameterValue, CultureInfo.InvariantCulture);
    }

    /// <summary>
    ///     Permet de Récupérer les données deja enregistrer du XML est retourner en type Boolean
    /// </summary>
    protected bool GetBoolParameter([CallerMemberName] string categoryName = "")
    {
        var info = Host.Indicator.GetIndicatorParameters().SingleOrDefault(p => p.Name == categoryName);

        // A missing category reads as false.
        return info?.ParameterValue.ToBoolean(false) ?? false;
    }

    /// <summary>
    ///     Permet de Récupérer les données de type int dans this.Host.Indicator et les mettre dans la BDD Locale
    /// </summary>
    protected void SetIntParameter(string categorie, int value)
    {
        var info = Host.Indicator.GetIndicatorParameters().SingleOrDefault(p => p.Name == categorie);
        // A category missing from Host.Indicator is ignored silently: nothing is stored, flagged
        // or raised.
        if (info != null)
            if (info.ParameterValue.To<int>() != value)
            {
                info.ParameterValue = value.ToString();
                // Every real change marks the host both for saving and for recalculation, and
                // notifies under the category name, so that name must match the bound property
                // name.
                Host.IsChanged = true;
                Host.IsRecalculate = true;
                OnPropertyChanged(categorie);
            }
    }

    /// <summary>
    ///     Permet de Récupérer les données de type Boolean dans this.Host.Indicator et les mettre dans la BDD Locale
    /// </summary>
    protected void SetBoolParameter(string categorie, bool bValue)
    {
        var info = Host.Indicator.GetIndicatorParameters().SingleOrDefault(p => p.Name == categorie);
        if (info != null)
            if (info.ParameterValue.ToBoolean(false) != bValue)
            {
                info.ParameterValue = bValue.ToString();
                Host.IsChanged = true;
                Host.IsRecalculate = true;
                OnPropertyChanged(categorie);
            }
    }

    /// <summary>
    ///     Permet de Récupérer les données de type Float dans this.Host.Indicator et les mettre dans la BDD Locale
    /// </summary>
    protected void SetFloatParameter(string categorie, float value)
    {
        var info = Host.Indicator.GetIndicatorParameters().SingleOrDefault(p => p.Name == categorie);
        if (info != null)
            if ((float)Convert.ToDouble(info.ParameterValue, CultureInfo.InvariantCulture) != value)
            {
                // Written with the invariant culture so GetFloatParameter, which also parses
                // invariantly, reads it back the same under any UI culture.
                info.ParameterValue = value.ToString(CultureInfo.InvariantCulture);
                Host.IsChanged = true;
                Host.IsRecalculate = true;
                OnPropertyChanged(categorie);
            }
    }

    /// <summary>
    ///     Permet de récupérer le min et le max d'un indicateur
    /// </summary>
    protected (T, T) GetRange<T>(string categorie) where T : IComparable<T>, IConvertible
    {
        var info = Host.Indicator.GetIndicatorParameters().SingleOrDefault(p => p.Name == categorie);
        // Bounds come from the stored parameter when present; otherwise min falls back to 1 and
        // max to the shared indicator maximum. A missing category gets both defaults.
        var min = info?.ParameterMin != null ? info.ParameterMin.Value : defaultMinValue;
        var max = info?.ParameterMax != null ? info.ParameterMax.Value : defaultMaxValue;
        return (min.To<T>(), max.To<T>());
    }

    /// <summary>
    ///     Permet de checker que la valeur numérique est compris dans le min et le max d'un indicateur
    /// </summary>
    protected void ValidateRange<T>(string categorie, T value) where T : IComparable<T>, IConvertible
    {
        var (min, max) = GetRange<T>(categorie);
        // Both bounds are inclusive, so a value equal to min or max passes.
        if (value.CompareTo(min) < 0 || value.CompareTo(max) > 0)
            throw new CustomException(CustomException.RangeException(18136, categorie, min, max));
    }

    public virtual bool? IsPropertyReadOnly(PropertyDescriptor property)
    {
        return null;
    }

    /// <summary>
    ///     Permet de checker que la valeur de l'Id est comprise entre 5 et 20
    ///     Permet de checker qu'il n'y a pas de Doublons
    /// </summary>
    protected void ParseIndexList(string stlist)
    {
        // Null, empty and whitespace-only input are rejected here, before Split, so the parse
        // below never sees a null string.
        if (string.IsNullOrEmpty(stlist?.Trim()))
            throw new CustomException(CustomException.ErrorMessage(952));

        var result = new List<int>();
        try
        {
            // Any entry that is not an integer, including an empty one from "5,,6" or a trailing
            // comma, fails the whole parse.
            result = stlist.Split(',').Select(s => int.Parse(s.Trim())).ToList();
        }
        catch (Exception)
        {
            throw new CustomException(CustomException.ErrorMessage(972));
        }

        // Keeps only distinct ids within 5..20, so the count matches the parsed list only when
        // every id is unique and in range. Example: "5,7,7" parses to 3 ids but keeps 2, and
        // "5,30" parses to 2 but keeps 1; both are rejected.
        var testDuplicate = result.Distinct().Where(j => j >= 5 && j <= 20).ToList();

        // Checked before the count test, so a list with no usable id gets this error rather than
        // the duplicate or range error.
        if (testDuplicate.IsNone())
            throw new CustomException(CustomException.ErrorMessage(965));
        if (result.Count != testDuplicate.Count)
            throw new CustomException(CustomException.ErrorMessage(978));
    }
}
