using CytaVo.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Data.Sqlite;
using System.Collections.ObjectModel;
using System.Diagnostics;


namespace CytaVo.ViewModels
{
    public partial class Mantenimiento_DepartTrabajoViewModel : ViewModelBase
    {
        private readonly FinanzasRepository _dbService = new();

        /// <summary>
        /// Unlike the concept and type screens, Save here has no can-execute check, so it stays
        /// enabled during a load.
        /// </summary>
        public Mantenimiento_DepartTrabajoViewModel()
        {
            NuevoDepartTrabajoCommand = new RelayCommand(ModoNuevoDepartTrabajo, PuedeHabilitarBotones_DepartTrabajo);
            GuardarRegistrosCommand = new AsyncRelayCommand(GuardarDepartTrabajoAsync);
            CancelarCommand = new RelayCommand(IniciarGruposTrabajo, PuedeHabilitarBotones_DepartTrabajo);

            // Carga inicial de datos
            IniciarGruposTrabajo();
        }
        
        /// <summary>
        /// Async void: a failing query is not caught and IsWorking stays true.
        /// </summary>
        private async void IniciarGruposTrabajo()
        {
            IsWorking = true;
            var todos = await _dbService.GetAllDepartamentosAsync();

            // Mostramos solo los que son 'Grupo' (IsActive = true)
            GruposTrabajo = new ObservableCollection<DepartTrabajo>(todos.Where(t => t.IsActive));

            IsWorking = false;
            OnPropertyChanged(nameof(PuedeEditar));
        }

        // ?? NUEVO COMANDO: New
        public IRelayCommand NuevoDepartTrabajoCommand { get; }


        /// <summary>
        /// The new row has ID 0 and is only held in memory until Save.
        /// </summary>
        private async void ModoNuevoDepartTrabajo()
        {
            var nuevaEntrada = new DepartTrabajo  // crea nuevo registro vacio
            {
                Nombre = "Nuevo Grupo",
                Descripcion = "Descripción del nuevo Grupo",
                IsActive = true // aseguramos que el nuevo registro está activo, no es necesario porque ya el valor por defecto es true
            };
            GruposTrabajo.Add(nuevaEntrada); // agrega el nuevo registro a la coleccion
            OnPropertyChanged(nameof(PuedeEditar));
        }

        // ?? COMANDO DE GUARDADO (Lógica que llama al servicio)
        public IAsyncRelayCommand GuardarRegistrosCommand { get; }

        /// <summary>
        /// Saves only the last row in the grid, whatever its ID, so several new rows need one Save
        /// each while they are last; an empty or null list does nothing.
        /// </summary>
        private async Task GuardarDepartTrabajoAsync()
        {
            var ultimo = GruposTrabajo?.LastOrDefault();
            if (ultimo == null) return;
            await _dbService.CreateDepartamentoAsync(ultimo);
            // IsWorking is cleared here but never set at the start of this method.
            IsWorking = false;
            Debug.WriteLine($"DepartTrabajo guardado/actualizado.'{ultimo.Nombre}'­­­­'{ultimo.Descripcion}'");
        }

        /// <summary>
        /// New and Cancel are enabled only when both Nombre and Descripcion hold non-blank text,
        /// besides not working.
        /// </summary>
        private bool PuedeHabilitarBotones_DepartTrabajo() // deshabilita los botones si no hay datos en los campos
        {
            // Es mejor hacer la validación menos estricta en el string
            return !IsWorking
                && !string.IsNullOrWhiteSpace(Nombre)
                && !string.IsNullOrWhiteSpace(Descripcion);

        }

        // ?? COMANDO CANCELAR
        public IRelayCommand CancelarCommand { get; }

        // ----------------------------------------------
        // ?? PROPIEDADES PARA BINDING DIRECTO
        // ----------------------------------------------

        private ObservableCollection<DepartTrabajo> _gruposTrabajo;  //  Propiedad principal
        public ObservableCollection<DepartTrabajo> GruposTrabajo
        {
            get => _gruposTrabajo;
            set => SetProperty(ref _gruposTrabajo, value);
        }

        private string _nombre;   //  LADO IZQUIERDO, pasado al DepartTrabajoModel, lde "Nombre" a "nuevaEntrada.Nombre" de "ModoNuevoDepartTrabajo"
        public string Nombre
        {
            get => _nombre;
            set
            {
                SetProperty(ref _nombre, value);    // notifica cambio a la UI
            }
        }

        private string _descripcion; //  LADO IZQUIERDO, pasado al DepartTrabajoModel
        public string Descripcion
        {
            get => _descripcion;
            set
            {
                SetProperty(ref _descripcion, value);    // notifica cambio a la UI
            }
        }

        public DepartTrabajo GrupoSeleccionado { get; set; }
        // ----------------------------------------------
    }
}
