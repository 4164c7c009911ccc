using CytaVo.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace CytaVo.ViewModels
{
    // --- VIEWMODEL PARA Mantenimiento_Concepto.axaml ---
    public partial class Mantenimiento_ConceptoViewModel : ViewModelBase
    {
        private readonly FinanzasRepository _dbService = new();

        /// <summary>
        /// Commands are built before the first load so the view can bind to them at once; the load
        /// itself runs without being awaited.
        /// </summary>
        public Mantenimiento_ConceptoViewModel()   // constructor de la clase
        {
            NuevoConceptoCommand = new RelayCommand(ModoNuevoConcepto, PuedeHabilitarBotones_concepto);
            GuardarRegistrosCommand = new AsyncRelayCommand(GuardarConceptoAsync, PuedeGuardarConcepto);
            CancelarCommand = new RelayCommand(IniciarConceptos, PuedeHabilitarBotones_concepto);
            // The buttons follow Nombre and IsWorking as they change.
            PropertyChanged += (_, _) =>
            {
                NuevoConceptoCommand.NotifyCanExecuteChanged();
                GuardarRegistrosCommand.NotifyCanExecuteChanged();
                CancelarCommand.NotifyCanExecuteChanged();
            };

            // Carga inicial de datos
            IniciarConceptos();
        }

        /// <summary>
        /// Async void: a failing query only goes to the console and the list keeps what it held.
        /// </summary>
        private async void IniciarConceptos() // carga inicial de datos
        {
            IsWorking = true;
            try
            {
                var todos = await _dbService.GetAllConceptosAsync();

                // Mostramos solo los que son 'Movimiento' (IsActive = true)
                Conceptos = new ObservableCollection<Concepto>(todos.Where(t => t.IsActive));
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error al cargar conceptos: {ex.Message}");
            }

            IsWorking = false;
        }

        // NUEVO COMANDO: New
        public IRelayCommand NuevoConceptoCommand { get; }

        /// <summary>
        /// Adds an unsaved row with ID 0; nothing is written until Save runs.
        /// </summary>
        private async void ModoNuevoConcepto()
        {
            var nuevaEntrada = new Concepto  // crea nuevo registro vacio
            {
                Nombre = "Nuevo Concepto",
                IsActive = true // aseguramos que el nuevo registro está activo, no es necesario porque ya el valor por defecto es true
            };
            // Assumes Conceptos was already loaded; before the first load finishes it is null and
            // this call throws.
            Conceptos.Add(nuevaEntrada); // agrega el nuevo registro a la coleccion
            EstaEditando = false;
            OnPropertyChanged(nameof(PuedeEditar));
        }

        // COMANDO DE GUARDADO (Lógica que llama al servicio)
        public IAsyncRelayCommand GuardarRegistrosCommand { get; }

        /// <summary>
        /// Writes the typed Nombre into the double-tapped row and updates it, or else into each new
        /// row (ID 0), which is inserted and takes its new ID; then the list is reloaded.
        /// </summary>
        private async Task GuardarConceptoAsync()
        {
            IsWorking = true; // frena y desabilita botones durante guardado
            if (EstaEditando)
            {
                ConceptoSeleccionado.Nombre = Nombre;
                await _dbService.UpdateConceptoAsync(ConceptoSeleccionado);
            }
            else
            {
                foreach (var concepto in Conceptos.Where(t => t.ID == 0)) // solo los que no tienen ID (nuevos registros)
                {
                    concepto.Nombre = Nombre;
                    concepto.ID = await _dbService.CreateConceptoAsync(concepto);
                }
            }
            IsWorking = false;
            Debug.WriteLine("Registro(s) guardados/actualizados");
            IniciarConceptos();
        }
        /// <summary>
        /// Reads the view model's Nombre, not the name of any row in the grid.
        /// </summary>
        private bool PuedeGuardarConcepto() // deshabilita el boton de "Guardar" si no hay datos en los campos o si se está trabajando
        {
            // Es mejor hacer la validación menos estricta en el string
            return !IsWorking
                && !string.IsNullOrWhiteSpace(Nombre);

        }
        private bool PuedeHabilitarBotones_concepto() // deshabilita los 3 botones de la derecha durante operaciones
        {
            return !IsWorking;
        }

        // COMANDO CANCELAR
        public IRelayCommand CancelarCommand { get; }

        // ----------------------------------------------
        // PROPIEDADES PARA BINDING DIRECTO
        // ----------------------------------------------

        private ObservableCollection<Concepto> _conceptos;  //  Propiedad principal
        public ObservableCollection<Concepto> Conceptos
        {
            get => _conceptos;
            set => SetProperty(ref _conceptos, value);
        }

        private string _nombre;   //  LADO IZQUIERDO, pasado al model, lde "Nombre" a "nuevaEntrada.Nombre" de "ModoNuevoConcepto"
        public string Nombre
        {
            get => _nombre;
            set
            {
                SetProperty(ref _nombre, value);    // notifica cambio a la UI
            }
        }

        public Concepto ConceptoSeleccionado { get; set; }
        // ----------------------------------------------
    }
}
