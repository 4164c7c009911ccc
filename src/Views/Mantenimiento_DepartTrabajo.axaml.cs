using Avalonia.Controls;
using Avalonia.Input; // Necesario para TappedEventArgs
using CytaVo.ViewModels;
using CytaVo.Models;

namespace CytaVo.Views
{
    public partial class Mantenimiento_DepartTrabajo : Window
    {
        public Mantenimiento_DepartTrabajo()
        {
            // Loads the axaml, which also wires the ListBox DoubleTapped event to
            // OnListBoxDoubleTapped.
            InitializeComponent();
        }

        // Escucha el evento cuando le hacen doble clic a un grupo en el ListBox
        private void OnListBoxDoubleTapped(object sender, TappedEventArgs e)
        {
            // Validamos que el ViewModel esté listo y que sí se seleccionó un grupo
            if (DataContext is Mantenimiento_DepartTrabajoViewModel vm && sender is ListBox listBox && listBox.SelectedItem is DepartTrabajo grupoSeleccionado)
            {
                // Volcamos los datos del ListBox a los campos editables del formulario
                vm.GrupoSeleccionado = grupoSeleccionado;
                // The form fields get copies of the values, so typing changes vm.Nombre and
                // vm.Descripcion rather than the group shown in the list.
                vm.Nombre = grupoSeleccionado.Nombre;
                vm.Descripcion = grupoSeleccionado.Descripcion;
                // Encendemos la luz indicadora de "Modo Edición"
                vm.EstaEditando = true;
            }
        }
    }
}
