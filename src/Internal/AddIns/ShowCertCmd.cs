/*
 * WPF command that shows the selected item's certificate; it is enabled only while a view model
 * and a selection exist.
 */
using System;
using System.Windows.Input;

namespace ArcGIS.Desktop.Internal.AddIns
{
  internal class ShowCertCmd : ICommand
  {
    private MainDlgViewModel _vm;

    public ShowCertCmd(MainDlgViewModel vm)
    {
      _vm = vm;
    }

    public bool CanExecute(object parameter)
    {
      if (_vm == null || _vm.SelectedItem == null)
      {
        return false;
      }
      return true;
    }

    public event EventHandler CanExecuteChanged
    {
      // Hooking RequerySuggested makes WPF re-query CanExecute after input or focus changes, so
      // this command never raises its own event.
      add { CommandManager.RequerySuggested += value; }
      remove { CommandManager.RequerySuggested -= value; }
    }

    public void Execute(object parameter)
    {
      _vm.SelectedItem.ShowCertificate();
    }
  }

}
