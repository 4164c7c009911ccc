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
            // The buttons follow Nombre, Descripcion and IsWorking as they change.
            PropertyChanged += (_, _) =>
            {
                NuevoDepartTrabajoCommand.NotifyCanExecuteChanged();
                CancelarCommand.NotifyCanExecuteChanged();
            };

            // Carga inicial de datos
            IniciarGruposTrabajo();
        }
        
        /// <summary>
        /// Async void: a failing query only goes to the console and the list keeps what it held.
        /// </summary>
        private async void IniciarGruposTrabajo()
        {
            IsWorking = true;
            try
            {
                var todos = await _dbService.GetAllDepartamentosAsync();

                // Mostramos solo los que son 'Grupo' (IsActive = true)
                GruposTrabajo = new ObservableCollection<DepartTrabajo>(todos.Where(t => t.IsActive));
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error al cargar departamentos: {ex.Message}");
            }

            IsWorking = false;
            OnPropertyChanged(nameof(PuedeEditar));
        }

        // NUEVO COMANDO: New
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
            EstaEditando = false;
            OnPropertyChanged(nameof(PuedeEditar));
        }

        // COMANDO DE GUARDADO (Lógica que llama al servicio)
        public IAsyncRelayCommand GuardarRegistrosCommand { get; }

        /// <summary>
        /// Writes the typed Nombre and Descripcion into the double-tapped row and updates it, or else
        /// into the last row of the grid when it is new (ID 0), which is inserted and takes its new
        /// ID; an empty or null list does nothing. The list is then reloaded.
        /// </summary>
        private async Task GuardarDepartTrabajoAsync()
        {
            var ultimo = GruposTrabajo?.LastOrDefault();
            if (ultimo == null) return;
            IsWorking = true;
            if (EstaEditando)
            {
                GrupoSeleccionado.Nombre = Nombre;
                GrupoSeleccionado.Descripcion = Descripcion;
                await _dbService.UpdateDepartamentoAsync(GrupoSeleccionado);
            }
            else if (ultimo.ID == 0)
            {
                ultimo.Nombre = Nombre;
                ultimo.Descripcion = Descripcion;
                ultimo.ID = await _dbService.CreateDepartamentoAsync(ultimo);
            }
            IsWorking = false;
            Debug.WriteLine($"DepartTrabajo guardado/actualizado.'{ultimo.Nombre}' '{ultimo.Descripcion}'");
            IniciarGruposTrabajo();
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

        // COMANDO CANCELAR
        public IRelayCommand CancelarCommand { get; }

        // ----------------------------------------------
        // PROPIEDADES PARA BINDING DIRECTO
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
