using CytaVo.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Diagnostics;


namespace CytaVo.ViewModels
{
    // --- VIEWMODEL PARA Mantenimiento_TipoMovimiento.axaml ---
    public partial class Mantenimiento_TipoMovViewModel : ViewModelBase
    {
        private readonly FinanzasRepository _dbService = new();

        /// <summary>
        /// Same shape as the concept screen: Save is enabled only while not working and with a
        /// non-blank Nombre.
        /// </summary>
        public Mantenimiento_TipoMovViewModel()   // constructor de la clase
        {
            NuevoTipoMovCommand = new RelayCommand(ModoNuevoTipoMov, PuedeHabilitarBotones_tipoMov);
            GuardarRegistrosCommand = new AsyncRelayCommand(GuardarTipoMovAsync, PuedeGuardarTipoMov);
            CancelarCommand = new RelayCommand(IniciarTipoMov, PuedeHabilitarBotones_tipoMov);
            // The buttons follow Nombre and IsWorking as they change.
            PropertyChanged += (_, _) =>
            {
                NuevoTipoMovCommand.NotifyCanExecuteChanged();
                GuardarRegistrosCommand.NotifyCanExecuteChanged();
                CancelarCommand.NotifyCanExecuteChanged();
            };

            // Carga inicial de datos
            IniciarTipoMov();
        }

        /// <summary>
        /// Async void: a failing query only goes to the console and the list keeps what it held.
        /// </summary>
        private async void IniciarTipoMov() // carga inicial de datos
        {
            IsWorking = true;
            try
            {
                var todos = await _dbService.GetAllTiposMovimientoAsync();

                // Mostramos solo los que son 'Movimiento' (IsActive = true)
                TipoMovimientos = new ObservableCollection<TipoMovimiento>(todos.Where(t => t.IsActive));
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error al cargar tipos de movimiento: {ex.Message}");
            }

            IsWorking = false;
            OnPropertyChanged(nameof(PuedeEditar));
        }

        // NUEVO COMANDO: New
        public IRelayCommand NuevoTipoMovCommand { get; }

        /// <summary>
        /// The new row exists only in memory, with ID 0, until Save inserts it.
        /// </summary>
        private async void ModoNuevoTipoMov()
        {
            var nuevaEntrada = new TipoMovimiento  // crea nuevo registro vacio
            {
                Nombre = "Nuevo Tipo de Movimiento",
                IsActive = true // aseguramos que el nuevo registro está activo, no es necesario porque ya el valor por defecto es true
            };
            TipoMovimientos.Add(nuevaEntrada); // agrega el nuevo registro a la coleccion
            EstaEditando = false;
            OnPropertyChanged(nameof(PuedeEditar));
        }

        // COMANDO DE GUARDADO (Lógica que llama al servicio)
        public IAsyncRelayCommand GuardarRegistrosCommand { get; }

        /// <summary>
        /// Writes the typed Nombre into the double-tapped row and updates it, or else into each new
        /// row (ID 0), which is inserted and takes its new ID; then the list is reloaded.
        /// </summary>
        private async Task GuardarTipoMovAsync()
        {
            IsWorking = true; // frena y desabilita botones durante guardado
            if (EstaEditando)
            {
                TipoMovSeleccionado.Nombre = Nombre;
                await _dbService.UpdateTipoMovimientoAsync(TipoMovSeleccionado);
            }
            else
            {
                foreach (var tipomov in TipoMovimientos.Where(t => t.ID == 0)) // solo los que no tienen ID (nuevos registros)
                {
                    tipomov.Nombre = Nombre;
                    tipomov.ID = await _dbService.CreateTipoMovimientoAsync(tipomov);
                }
            }
            IsWorking = false;
            Debug.WriteLine("Registro(s) guardados/actualizados");
            IniciarTipoMov();
        }
        private bool PuedeGuardarTipoMov() // deshabilita el boton de "Guardar" si no hay datos en los campos o si se está trabajando
        {
            // Es mejor hacer la validación menos estricta en el string
            return !IsWorking
                && !string.IsNullOrWhiteSpace(Nombre);

        }
        private bool PuedeHabilitarBotones_tipoMov() // deshabilita los 3 botones de la derecha durante operaciones
        {
            return !IsWorking;
        }

        // COMANDO CANCELAR
        public IRelayCommand CancelarCommand { get; }

        // ----------------------------------------------
        // PROPIEDADES PARA BINDING DIRECTO
        // ----------------------------------------------

        private ObservableCollection<TipoMovimiento> _tipoMovimientos;  //  Propiedad principal
        public ObservableCollection<TipoMovimiento> TipoMovimientos
        {
            get => _tipoMovimientos;
            set => SetProperty(ref _tipoMovimientos, value);
        }

        private string _nombre;   //  LADO IZQUIERDO, pasado al TipoMovModel, lde "Nombre" a "nuevaEntrada.Nombre" de "ModoNuevoTipoMov"
        public string Nombre
        {
            get => _nombre;
            set
            {
                SetProperty(ref _nombre, value);    // notifica cambio a la UI
            }
        }

        public TipoMovimiento TipoMovSeleccionado { get; set; }
        // ----------------------------------------------
    }
}
