using CytaVo.Models;
using CytaVo.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Diagnostics;


namespace CytaVo.ViewModels
{
    // --- VIEWMODEL PARA MovimientoWindow ---
    public partial class MovimientoWindowViewModel : ViewModelBase
    {
        private readonly FinanzasRepository _repository = new();
        private int _MovID;

        /// <summary>
        /// Raised once a movement is stored, so that the main window reloads its list.
        /// </summary>
        public event EventHandler? ReloadEvent;

        /// <summary>
        /// The combo lists are filled before the commands are created; FechaMov starts at the
        /// DateTimeOffset default and MontoDecimal at zero.
        /// </summary>
        public MovimientoWindowViewModel() // implementado al seleccionar "Nuevo Movimiento" en la ventana principal
        {
            CargarListasDesplegables();

            SalirCommand = new RelayCommand(Salir);
            GuardarDatosAsyncCommand = new AsyncRelayCommand(GuardarDatos); // el nombre del comando debe ser unico
        }

        /// <summary>
        /// Fills the three combos from the DepartTrabajo, TipoMovimiento and Concepto tables; a
        /// failing query only goes to the console.
        /// </summary>
        private async void CargarListasDesplegables()
        {
            try
            {
                DepartTrabajos = new ObservableCollection<DepartTrabajo>(await _repository.GetAllDepartamentosAsync());
                TipoMovimientos = new ObservableCollection<TipoMovimiento>(await _repository.GetAllTiposMovimientoAsync());
                Conceptos = new ObservableCollection<Concepto>(await _repository.GetAllConceptosAsync());
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error al cargar listas: {ex.Message}");
            }
        }

        /// <summary>
        /// Closes only this window; the main window stays open.
        /// </summary>
        private void Salir()
        {
            GetCurrentWindow<MovimientoWindow>()?.Close();
        }

        /// <summary>
        /// Builds a MovimientoViewModel from the form, stores it as a movement registered now and
        /// raises ReloadEvent; nothing is stored until a department, a type and a concept are chosen.
        /// </summary>
        private async Task GuardarDatos()
        {
            if (DepartTrabajoSeleccionado == null || TipoMovimientoSelecionado == null || ConceptoSeleccionado == null) return;
            // captura los datos de la ventana y los envía a la base de datos
            var _item = new MovimientoViewModel
            {
                ID = this._MovID,
                FechaMovimiento = this.FechaMov.DateTime,
                DepartTrabajoID = this.DepartTrabajoSeleccionado.ID,
                TipoMovID = this.TipoMovimientoSelecionado.ID,
                ConceptoID = this.ConceptoSeleccionado.ID,
                Monto = this.MontoDecimal,
                Descripcion = this.Descripcion
            };
            await _repository.CreateMovimientoAsync(new Movimiento
            {
                Monto = _item.Monto,
                TipoMov = _item.TipoMovID,
                DeptoTrabajo = _item.DepartTrabajoID,
                Concepto = _item.ConceptoID,
                FechaMovimiento = _item.FechaMovimiento,
                FechaRegistro = DateTime.Now,
                Descripcion = _item.Descripcion
            });
            ReloadEvent?.Invoke(this, EventArgs.Empty);
            // Example output: 25-11-06, id 1, id 5, 6450, Comida.
            Debug.WriteLine($"Guardar: {_item.FechaMovimiento}, {_item.DepartTrabajoID}, {_item.TipoMovID}, {_item.Monto}, {_item.Descripcion} \n");
            // ej: 25-11-06, id 1, id 5, 6450, Comida
        }

        // ----------------------------------------------
        // 🔷 PROPIEDADES PARA BINDING DIRECTO
        // ----------------------------------------------

        // 🟢 Listas para los ComboBoxes (CARGADAS INDIRECTAMENTA POR EL CONSTRUCTOR DE ARRIBA)
        private ObservableCollection<DepartTrabajo> _depart_Trabajos;

        public ObservableCollection<DepartTrabajo> DepartTrabajos
        {
            get => _depart_Trabajos;
            set => SetProperty(ref _depart_Trabajos, value);
        }

        private DepartTrabajo _depart_TrabajoSeleccionado;

        /// <summary>
        /// The name of this property must match the binding in the view.
        /// </summary>
        public DepartTrabajo DepartTrabajoSeleccionado
        {
            get => _depart_TrabajoSeleccionado;
            set => SetProperty(ref _depart_TrabajoSeleccionado, value);
        }

        private ObservableCollection<TipoMovimiento> _tipoMovimientos;

        public ObservableCollection<TipoMovimiento> TipoMovimientos
        {
            get => _tipoMovimientos;
            set => SetProperty(ref _tipoMovimientos, value);
        }

        private TipoMovimiento _tipoMovimientoSelecionado;

        public TipoMovimiento TipoMovimientoSelecionado
        {
            get => _tipoMovimientoSelecionado;
            set => SetProperty(ref _tipoMovimientoSelecionado, value);
        }

        private ObservableCollection<Concepto> _conceptos;

        public ObservableCollection<Concepto> Conceptos
        {
            get => _conceptos;
            set => SetProperty(ref _conceptos, value);
        }

        private Concepto _conceptoSeleccionado;

        public Concepto ConceptoSeleccionado
        {
            get => _conceptoSeleccionado;
            set => SetProperty(ref _conceptoSeleccionado, value);
        }

        // 🟢 Valor inicial del NumericUpDown
        private decimal _montoDecimal;

        public decimal MontoDecimal
        {
            get { return _montoDecimal; }
            set { SetProperty(ref _montoDecimal, value); }
        }

        // 🟢 Fecha inicial del DatePicker
        private DateTimeOffset _fechaMov;

        public DateTimeOffset FechaMov
        {
            get { return _fechaMov; }
            set { SetProperty(ref _fechaMov, value); }
        }

        // 🟢 Valor inicial del TextBox
        private string _descripcion;

        public string Descripcion
        {
            get => _descripcion;
            set { SetProperty(ref _descripcion, value); }
        }

        // ----------------------------------------------
        // 🔷 COMANDOS
        // ----------------------------------------------
        public IRelayCommand SalirCommand { get; }
        public IRelayCommand GuardarDatosAsyncCommand { get; }
    }
}
