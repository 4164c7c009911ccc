/*
 * Drives the main window and movement form through the headless platform. Each test first calls
 * TestApp.NuevaBase, which moves to a new working directory so finanzas.db starts empty, then
 * opens the main window as App does at start; windows that commands open are found in
 * TestApp.Lifetime.Windows.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.VisualTree;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.Input;
using Dapper;
using Microsoft.Data.Sqlite;
using CytaVo.Models;
using CytaVo.ViewModels;
using CytaVo.Views;

namespace CytaVo.Tests;

public class MainWindowTests
{
    [AvaloniaFact]
    public async Task Lists_joined_movements_newest_first()
    {
        var repo = TestApp.NuevaBase();
        var tipo = await repo.CreateTipoMovimientoAsync(new TipoMovimiento { Nombre = "Gasto" });
        var depto = await repo.CreateDepartamentoAsync(new DepartTrabajo { Nombre = "Ventas" });
        var concepto = await repo.CreateConceptoAsync(new Concepto { Nombre = "Comida" });
        // Days inserted as 5, 20, 12, so a list ordered 20, 12, 5 shows sorting by FechaMovimiento
        // descending rather than insertion order.
        foreach (var dia in new[] { 5, 20, 12 })
            await repo.CreateMovimientoAsync(new Movimiento { Monto = dia, TipoMov = tipo, DeptoTrabajo = depto, Concepto = concepto, FechaMovimiento = new DateTime(2026, 11, dia), FechaRegistro = DateTime.Now });

        // Opened only after the rows exist, since nothing below asks the view model to reload.
        var vm = (MainWindowViewModel)TestApp.AbrirVentanaPrincipal().DataContext!;

        Assert.Equal(new[] { 20, 12, 5 }, vm.Movimientos.Select(m => m.FechaMovimiento.Day));
        Assert.All(vm.Movimientos, m => Assert.Equal(("Gasto", "Ventas", "Comida"), (m.TipoMovNombre, m.DeptoTrabajoNombre, m.ConceptoNombre)));
    }

    [AvaloniaFact]
    public void Salir_closes_the_main_window()
    {
        TestApp.NuevaBase();
        var window = TestApp.AbrirVentanaPrincipal();

        ((MainWindowViewModel)window.DataContext!).SalirCommand.Execute(null);

        // Salir must both hide the window and remove it from the lifetime's window list.
        Assert.False(window.IsVisible);
        Assert.DoesNotContain(window, TestApp.Lifetime.Windows);
    }

    [AvaloniaFact]
    public async Task Agregar_movimiento_stores_what_the_form_holds_and_reloads_the_grid()
    {
        var repo = TestApp.NuevaBase();
        var depto = await repo.CreateDepartamentoAsync(new DepartTrabajo { Nombre = "Ventas" });
        var tipo = await repo.CreateTipoMovimientoAsync(new TipoMovimiento { Nombre = "Gasto" });
        var concepto = await repo.CreateConceptoAsync(new Concepto { Nombre = "Comida" });
        var principal = (MainWindowViewModel)TestApp.AbrirVentanaPrincipal().DataContext!;

        principal.AgregarMovimientoCommand.Execute(null);
        var form = TestApp.Lifetime.Windows.OfType<MovimientoWindow>().Single();
        var vm = (MovimientoWindowViewModel)form.DataContext!;
        // The amount box is fed key by key through KeyTextInput, so the typed text goes through
        // the box's binding as a user's would.
        var monto = form.GetVisualDescendants().OfType<TextBox>().Single(t => t.Watermark == "Ingrese el monto");
        vm.DepartTrabajoSeleccionado = vm.DepartTrabajos.Single();
        vm.TipoMovimientoSelecionado = vm.TipoMovimientos.Single();
        vm.ConceptoSeleccionado = vm.Conceptos.Single();
        // Two rounds, a whole amount on day 6 and one with cents on day 7; Focus and SelectAll
        // make the second round replace the first text rather than append to it.
        foreach (var (tecleado, dia) in new[] { ("6450", 6), ("6450.50", 7) })
        {
            monto.Focus();
            monto.SelectAll();
            foreach (var letra in tecleado)
                form.KeyTextInput(letra.ToString());
            vm.FechaMov = new DateTimeOffset(2026, 11, dia, 0, 0, 0, TimeSpan.Zero);
            vm.Descripcion = "Almuerzo " + dia;
            // Awaited through IAsyncRelayCommand so each save completes before the next round
            // changes the form.
            await ((IAsyncRelayCommand)vm.GuardarDatosAsyncCommand).ExecuteAsync(null);
        }

        var guardados = (await repo.GetAllMovimientosAsync()).ToList();
        Assert.Equal(new[] { 6450m, 6450.50m }, guardados.Select(m => m.Monto).OrderBy(m => m));
        var ultimo = guardados.Single(m => m.Monto == 6450.50m);
        Assert.Equal((tipo, depto, concepto, new DateTime(2026, 11, 7), "Almuerzo 7"), (ultimo.TipoMov, ultimo.DeptoTrabajo, ultimo.Concepto, ultimo.FechaMovimiento, ultimo.Descripcion));
        // FechaRegistro comes from the clock at save time, so it is checked only to within a
        // minute.
        Assert.True(DateTime.Now - ultimo.FechaRegistro < TimeSpan.FromMinutes(1));
        // The main grid was reloaded after the saves and lists day 7 before day 6.
        Assert.Equal(new[] { "Almuerzo 7", "Almuerzo 6" }, principal.Movimientos.Select(m => m.Descripcion));
    }

    [AvaloniaFact]
    public async Task The_movement_form_stores_nothing_until_three_are_chosen_and_Cancelar_closes_only_the_form()
    {
        var repo = TestApp.NuevaBase();
        await repo.CreateDepartamentoAsync(new DepartTrabajo { Nombre = "Ventas" });
        var principal = TestApp.AbrirVentanaPrincipal();
        ((MainWindowViewModel)principal.DataContext!).AgregarMovimientoCommand.Execute(null);
        var form = TestApp.Lifetime.Windows.OfType<MovimientoWindow>().Single();
        var vm = (MovimientoWindowViewModel)form.DataContext!;
        // Only the department is chosen; type and concept stay unset, and their catalogues are
        // empty anyway.
        vm.DepartTrabajoSeleccionado = vm.DepartTrabajos.Single();

        await ((IAsyncRelayCommand)vm.GuardarDatosAsyncCommand).ExecuteAsync(null);
        // The form's Salir closes only the form; the asserts check that the main window stays
        // visible.
        vm.SalirCommand.Execute(null);

        Assert.Empty(await repo.GetAllMovimientosAsync());
        Assert.False(form.IsVisible);
        Assert.True(principal.IsVisible);
    }

    [AvaloniaFact]
    public void A_failing_query_only_goes_to_the_console()
    {
        // Not async, so that xunit reports an exception thrown from an async void handler.
        var repo = TestApp.NuevaBase();
        // Blocking Wait keeps the test synchronous, as the comment above requires.
        repo.CreateDepartamentoAsync(new DepartTrabajo { Nombre = "Ventas" }).Wait();
        repo.CreateTipoMovimientoAsync(new TipoMovimiento { Nombre = "Gasto" }).Wait();
        repo.CreateConceptoAsync(new Concepto { Nombre = "Comida" }).Wait();
        var principal = (MainWindowViewModel)TestApp.AbrirVentanaPrincipal().DataContext!;
        principal.AgregarConceptoCommand.Execute(null);
        principal.AgregarMovimientoCommand.Execute(null);
        var conceptos = (Mantenimiento_ConceptoViewModel)TestApp.Lifetime.Windows.OfType<Mantenimiento_Concepto>().Single().DataContext!;
        var vm = (MovimientoWindowViewModel)TestApp.Lifetime.Windows.OfType<MovimientoWindow>().Single().DataContext!;
        (vm.DepartTrabajoSeleccionado, vm.TipoMovimientoSelecionado, vm.ConceptoSeleccionado) = (vm.DepartTrabajos[0], vm.TipoMovimientos[0], vm.Conceptos[0]);
        // Renames the Concepto table through a separate connection to the working directory's
        // finanzas.db, so any later query naming Concepto fails.
        using (var conexion = new SqliteConnection("Data Source=finanzas.db"))
            conexion.Execute("ALTER TABLE Concepto RENAME TO Otro");

        conceptos.CancelarCommand.Execute(null);
        // Execute does not wait; RunJobs drains the dispatcher queue so the failing handlers have
        // run before the asserts.
        vm.GuardarDatosAsyncCommand.Execute(null);
        Dispatcher.UIThread.RunJobs();

        // The concept screen's failed command still leaves IsWorking false.
        Assert.False(conceptos.IsWorking);
        // The insert into Movimientos succeeds; the reload that joins the renamed table fails, so
        // the main grid stays empty and no exception escapes.
        Assert.Single(repo.GetAllMovimientosAsync().Result);
        Assert.Empty(principal.Movimientos);
    }
}
