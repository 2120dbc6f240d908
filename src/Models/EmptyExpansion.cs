/*
 * Represents an empty expansion slot that still meets IExpansionCard. It keeps only an IsOpen flag
 * that raises a notification when set, and a refresh that does no I/O.
 */
using System.Windows;
using Model914.Diagnostics.Utilities;

namespace Model914.Diagnostics.Models
{
  public class EmptyExpansion : FormattedData, IExpansionCard
  {
    #region Constructors  
  
    public EmptyExpansion()
    {

    }
    #endregion

    #region Fields


    private bool _isOpen;

    #endregion

    #region Properties

    public bool IsOpen
    {
      get { return _isOpen; }
      set
      {
        _isOpen = value;
        OnPropertyChanged("IsOpen");
      }
    }

    #endregion

    #region Methods

    public bool RefreshData(bool isFirstRefresh)
    {
      // Reports success without any I/O, so this slot never makes a refresh report failure.
      return true;
    }
    #endregion
  }
}
