/*
 * Loads movements, concepts, departments and movement types from one repository into observable
 * collections for the main window, and opens a dialog to maintain each of them. The constructor
 * starts the load, but CargarDatos is async void, so the constructor returns before the lists are
 * filled; the view sees them when each generated property raises its change notification. Only the
 * movement dialog reports back: its ReloadEvent reloads Movimientos alone. CSV export asks for a
 * path, lets the repository write the file, then opens it through the shell, and every error goes
 * only to the console.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Channels;
using System.Threading.Tasks;
using Avalonia.Controls;
using Avalonia.Threading;
using CytaVo.Models;
using CytaVo.Views;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Configuration;


namespace CytaVo.ViewModels;

    public partial class MainWindowViewModel : ViewModelBase
    {
        /// <summary>
        /// One repository instance serves the initial load, the movement reload and the CSV export.
        /// </summary>
        private readonly FinanzasRepository _repository;

        /// <summary>
        /// The ObservableProperty attribute generates a public Movimientos property that raises
        /// change notification, so the code below replaces whole collections instead of editing
        /// them in place.
        /// </summary>
        [ObservableProperty] private ObservableCollection<MovimientoCompleto> _movimientos;
        [ObservableProperty] private ObservableCollection<Concepto> _conceptos;
        [ObservableProperty] private ObservableCollection<DepartTrabajo> _departamentos;
        [ObservableProperty] private ObservableCollection<TipoMovimiento> _tiposMovimiento;
        
        public MainWindowViewModel()
        {
            _repository = new FinanzasRepository();
            // Not awaited, so the constructor returns while the queries are still running.
            CargarDatos();
        }
        
        /// <summary>
        /// The generated AgregarDepartamentoCommand opens the dialog; nothing here reloads
        /// Departamentos after the dialog closes.
        /// </summary>
        [RelayCommand]
        
        public void AgregarDepartamento()
        {
            // Crear una instancia de la vista Mantenimiento_DepartTrabajo
            var mantenimiento = new Mantenimiento_DepartTrabajo()
            {
                DataContext = new Mantenimiento_DepartTrabajoViewModel()
            };

            // Mostrar la ventana de mantenimiento
            mantenimiento.ShowDialog(GetCurrentWindow<MainWindow>());
        }
        
        /// <summary>
        /// As with departments, Conceptos is not reloaded when this dialog closes.
        /// </summary>
        [RelayCommand]
        public void AgregarConcepto()
        {
            // Crear una instancia de la vista Mantenimiento_Concepto
            var mantenimiento = new Mantenimiento_Concepto()
            {
                DataContext = new Mantenimiento_ConceptoViewModel()
            };

            // Mostrar la ventana de mantenimiento
            mantenimiento.ShowDialog(GetCurrentWindow<MainWindow>());
        }
        
        /// <summary>
        /// TiposMovimiento also keeps its old list after this dialog closes.
        /// </summary>
        [RelayCommand]
        public void AgregarTipoMovimiento()
        {
            // Crear una instancia de la vista Mantenimiento_TipoMovimiento
            var mantenimiento = new Mantenimiento_TipoMovimiento()
            {
                DataContext = new Mantenimiento_TipoMovViewModel() 
            };

            // Mostrar la ventana de mantenimiento
            mantenimiento.ShowDialog(GetCurrentWindow<MainWindow>());
        }
        
        [RelayCommand]
        public void AgregarMovimiento()
        {
            // Crear una instancia de la vista MovimientoWindow
            var mvvm = new MovimientoWindowViewModel();
            // The handler is attached before the dialog is shown, so any reload raised while the
            // form is open replaces Movimientos.
            mvvm.ReloadEvent += MwvmOnReloadEvent;
            var mantenimiento = new MovimientoWindow(){Width = 600, Height = 450};
            {
                // This plain block runs right after construction, so it has the same effect as
                // setting DataContext in the initializer.
                mantenimiento.DataContext = mvvm;
            };

            // Mostrar la ventana de movimiento
            mantenimiento.ShowDialog(GetCurrentWindow<MainWindow>());
        }

        /// <summary>
        /// Runs on the ReloadEvent raised by the movement form's view model. Like CargarDatos, a
        /// failed query only goes to the console. Only Movimientos is reloaded;
        /// concepts, departments and types keep their old lists.
        /// </summary>
        private async void MwvmOnReloadEvent(object sender, EventArgs e)
        {
            try
            {
                Movimientos = new ObservableCollection<MovimientoCompleto>(await _repository.GetAllMovimientosCompletosAsync());
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error al recargar movimientos: {ex.Message}");
            }
        }

        [RelayCommand]
        public void Salir()
        {
            GetCurrentWindow<MainWindow>().Close();
        }

        /// <summary>
        /// Returns the chosen path, or null when the user cancels the dialog.
        /// </summary>
        private async Task<string> ShowSaveFileDialogAsync(Window window, string defaultFileName = "movimientos.csv")
        {
            var saveFileDialog = new SaveFileDialog
            {
                Title = "Guardar archivo CSV",
                InitialFileName = defaultFileName,
                DefaultExtension = "csv",
                Filters = new List<FileDialogFilter>
                {
                    new FileDialogFilter { Name = "Archivos CSV", Extensions = new List<string> { "csv" } },
                    new FileDialogFilter { Name = "Todos los archivos", Extensions = new List<string> { "*" } }
                }
            };

            return await saveFileDialog.ShowAsync(window);
        }

        
        /// <summary>
        /// Async void command, so the whole body sits in try/catch and no exception escapes to the
        /// caller.
        /// </summary>
        [RelayCommand]
        public async void CrearCsv()
        {
            try
            {
                var window = GetCurrentWindow<MainWindow>();
                if (window != null)
                {
                    // Ofrecer al usuario la posibilidad de guardar el archivo
                    string? result = await ShowSaveFileDialogAsync(window, "movimientos.csv");

                    // A null or empty result means the user cancelled, and nothing is written.
                    if (!string.IsNullOrEmpty(result))
                    {
                        // Exportar datos al CSV
                        string filePath = await _repository.ExportToCsvAsync(result);

                        // Abrir el archivo creado
                        Console.WriteLine($"CSV creado en: {filePath}");
                        // UseShellExecute set to true makes the operating system open the file
                        // with its associated program instead of trying to run it as an
                        // executable.
                        System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(filePath)
                        {
                            UseShellExecute = true
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error al crear CSV: {ex.Message}");
            }
        }


        public async void CargarDatos()
        {
            try
            {
                // All four queries start before any await, so they run at the same time.
                var movimientosTask = _repository.GetAllMovimientosCompletosAsync();
                var conceptosTask = _repository.GetAllConceptosAsync();
                var departamentosTask = _repository.GetAllDepartamentosAsync();
                var tiposTask = _repository.GetAllTiposMovimientoAsync();

                // Esperar todas las tareas al mismo tiempo
                await Task.WhenAll(movimientosTask, conceptosTask, departamentosTask, tiposTask);

                // Asignar los resultados a las colecciones observables
                Movimientos = new ObservableCollection<MovimientoCompleto>(await movimientosTask);
                Conceptos = new ObservableCollection<Concepto>(await conceptosTask);
                Departamentos = new ObservableCollection<DepartTrabajo>(await departamentosTask);
                TiposMovimiento = new ObservableCollection<TipoMovimiento>(await tiposTask);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error al cargar datos: {ex.Message}");
            }
        }

    }
