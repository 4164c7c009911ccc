/*
 * Window code-behind: double-tapping a list entry loads that Concepto into the view model's
 * selection and name fields, then turns on edit mode.
 */
using Avalonia.Controls;
using Avalonia.Input;
using CytaVo.ViewModels;
using CytaVo.Models;

namespace CytaVo.Views;

public partial class Mantenimiento_Concepto : Window
{
    public Mantenimiento_Concepto()
    {
        InitializeComponent();
    }

    private void OnListBoxDoubleTapped(object? sender, TappedEventArgs e)
    {
        // Nothing happens unless the data context, the sender and the selected item all have the
        // expected types.
        if (DataContext is Mantenimiento_ConceptoViewModel viewModel && sender is ListBox listBox && listBox.SelectedItem is Concepto concepto)
        {
            viewModel.ConceptoSeleccionado = concepto;
            viewModel.Nombre = concepto.Nombre;
            viewModel.EstaEditando = true;
        }
    }
}
