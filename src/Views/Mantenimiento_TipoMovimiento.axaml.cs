/*
 * Avalonia window code-behind that, on a double tap in a list box, loads the selected movement
 * type into the window's view model and switches it into editing mode.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Input;
using CytaVo.ViewModels;
using CytaVo.Models;

namespace CytaVo.Views;

public partial class Mantenimiento_TipoMovimiento : Window
    {
        public Mantenimiento_TipoMovimiento()
        {
            InitializeComponent();
        }
        
        private void OnListBoxDoubleTapped(object? sender, TappedEventArgs e)
        {
            // Nothing happens unless all three pattern checks pass, for example on a double tap
            // with no selected item.
            if (DataContext is Mantenimiento_TipoMovViewModel vm &&
                sender is ListBox listBox &&
                listBox.SelectedItem is TipoMovimiento seleccionado)
            {
                vm.TipoMovSeleccionado = seleccionado;
                vm.Nombre = seleccionado.Nombre;
                vm.EstaEditando = true;
            }
        }
    }
