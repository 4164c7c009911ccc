using CytaVo.Data;
using CytaVo.Models;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace CytaVo.ViewModels
{
    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// The navigation service is stored before any command that opens a secondary view can run.
        /// </summary>
        public MainWindowViewModel(NavigationService navigationService)
        {
            _navigationService = navigationService;

            // 🔷 Cargar los últimos 50 movimientos al inicio
            CargarMovimientosCommand = new AsyncRelayCommand(CargarÚltimos50MovimientosAsync);

            // 🔷 Comandos de Navegación
            SalirCommand = new RelayCommand(Salir);
            // Export runs through the database service; no path or filter is passed from here.
            CrearCsvCommand = new AsyncRelayCommand(CrearCsvAsync); // el nombre del comando debe ser unico
            AgregarDepartamentoCommand = new RelayCommand(AgregarDepartamento);
            AgregarTipoMovimientoCommand = new RelayCommand(AgregarTipoMovimiento);
            AgregarConceptoCommand = new RelayCommand(AgregarConcepto);
            AgregarMovimientoCommand = new RelayCommand(AgregarMovimiento);

            // Ejecutar la carga inicial
            CargarMovimientosCommand.Execute(null);
        }

        // 🔷 LISTA DE MOVIMIENTOS (Fuente de datos del DataGrid)
        private ObservableCollection<MovimientoCompleto> _movimientos;
        public ObservableCollection<MovimientoCompleto> Movimientos
        {
            get => _movimientos;
            set => SetProperty(ref _movimientos, value);
        }
        // 🔷 COMANDO PARA CARGAR DATOS (Equivalente a Form_Load)
        public IAsyncRelayCommand CargarMovimientosCommand { get; }

        // ----------------------------------------------
        // 🔷 COMANDOS

        public IRelayCommand SalirCommand { get; }
        public IRelayCommand CrearCsvCommand { get; }
        public IRelayCommand AgregarDepartamentoCommand { get; }
        public IRelayCommand AgregarTipoMovimientoCommand { get; }
        public IRelayCommand AgregarConceptoCommand { get; }
        public IRelayCommand AgregarMovimientoCommand { get; }

        /// <summary>
        /// Replaces the whole collection, so the grid rebinds to a new list on each load.
        /// </summary>
        private async Task CargarÚltimos50MovimientosAsync()
        {
            Movimientos = await _dbService.ObtenerÚltimos50MovimientosAsync();
        }

        private async Task CrearCsvAsync()
        {
            Debug.WriteLine("Botón 'Crear Csv' presionado");
            await _dbService.SqliteToCsvAsync();
        }

        /// <summary>
        /// Closing the main window ends a classic desktop application.
        /// </summary>
        private void Salir()
        {
            var current = Avalonia.Application.Current?.ApplicationLifetime
            as Avalonia.Controls.ApplicationLifetimes.IClassicDesktopStyleApplicationLifetime;

            current?.MainWindow?.Close(); // reomendado: SecondWindow?.Close();  o current?.Shutdown();
        }

        /// <summary>
        /// Each Agregar method opens its screen by view model type through the navigation service.
        /// </summary>
        private void AgregarDepartamento()
        {
            _navigationService.AbrirVistaSecundaria<Mantenimiento_DepartTrabajoViewModel>();
        }

        private void AgregarTipoMovimiento()
        {
            _navigationService.AbrirVistaSecundaria<Mantenimiento_TipoMovViewModel>();
        }

        private void AgregarConcepto()
        {
            _navigationService.AbrirVistaSecundaria<Mantenimiento_ConceptoViewModel>();
        }

        private void AgregarMovimiento()
        {
            _navigationService.AbrirVistaSecundaria<MovimientoWindowViewModel>();
        }
        // ----------------------------------------------
    }
}
