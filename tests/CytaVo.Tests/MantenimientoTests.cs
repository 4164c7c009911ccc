/*
 * Gestures become headless input events: Clic presses and releases the left button two pixels
 * inside a control's top-left corner, then runs queued dispatcher jobs so command handlers finish
 * before the next step. Each screen test seeds one row, adds one through Nuevo and Guardar,
 * presses Guardar again to show no copy is stored, then edits the seeded row after a double tap;
 * the last test checks when Guardar, Nuevo and Cancelar are enabled.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Input;
using Avalonia.Threading;
using Avalonia.VisualTree;
using CytaVo.Models;
using CytaVo.ViewModels;
using CytaVo.Views;

namespace CytaVo.Tests;

/// <summary>
/// Drives the three maintenance screens as a user does: opened from the main window's menu
/// commands, with clicks, double-taps and typed text.
/// </summary>
public class MantenimientoTests
{
    /// <summary>
    /// Opens a new main window, runs the given menu command on its view model and returns the one
    /// window of type T; Single throws if none or several are open.
    /// </summary>
    private static T Abrir<T>(Action<MainWindowViewModel> comando) where T : Window
    {
        comando((MainWindowViewModel)TestApp.AbrirVentanaPrincipal().DataContext!);
        return TestApp.Lifetime.Windows.OfType<T>().Single();
    }

    /// <summary>
    /// First match in the window's visual tree; First throws when no control matches.
    /// </summary>
    private static T Buscar<T>(Window ventana, Func<T, bool> cual) where T : Control =>
        ventana.GetVisualDescendants().OfType<T>().First(cual);

    /// <summary>
    /// Only buttons whose content is exactly this string match.
    /// </summary>
    private static Button Boton(Window ventana, string texto) => Buscar<Button>(ventana, b => (string?)b.Content == texto);

    /// <summary>
    /// Sets Text in one step rather than by keystrokes, so the binding sees a single change.
    /// </summary>
    private static void Escribir(Window ventana, string campo, string texto) =>
        Buscar<TextBox>(ventana, t => t.Watermark == campo).Text = texto;

    private static void Clic(Window ventana, Control control, int veces = 1)
    {
        // TranslatePoint maps the control's local point into window coordinates, so the press
        // lands on the control itself.
        var punto = control.TranslatePoint(new Point(2, 2), ventana)!.Value;
        // With veces at 2, the two presses in a row make the double tap.
        for (var i = 0; i < veces; i++)
        {
            ventana.MouseDown(punto, MouseButton.Left);
            ventana.MouseUp(punto, MouseButton.Left);
        }
        Dispatcher.UIThread.RunJobs();
    }

    private static void Pulsar(Window ventana, string boton) => Clic(ventana, Boton(ventana, boton));

    /// <summary>
    /// The row is found by the TextBlock showing its text, and clicked twice.
    /// </summary>
    private static void DobleToque(Window ventana, string fila) => Clic(ventana, Buscar<TextBlock>(ventana, t => t.Text == fila), 2);

    [AvaloniaFact]
    public async Task Conceptos_stores_what_is_typed_after_Nuevo_once_and_edits_a_double_tapped_row()
    {
        var repo = TestApp.NuevaBase();
        await repo.CreateConceptoAsync(new Concepto { Nombre = "Comida" });
        var ventana = Abrir<Mantenimiento_Concepto>(vm => vm.AgregarConceptoCommand.Execute(null));

        Pulsar(ventana, "Nuevo");
        Escribir(ventana, "Ingrese el nombre", "Viaje");
        Pulsar(ventana, "Guardar");
        // Guardar pressed again must not store Viaje twice; only two rows are expected.
        Pulsar(ventana, "Guardar");
        DobleToque(ventana, "Comida");
        Escribir(ventana, "Ingrese el nombre", "Cena");
        Pulsar(ventana, "Guardar");

        // Comida kept id 1 and became Cena; Viaje was added as id 2.
        Assert.Equal(new[] { (1, "Cena"), (2, "Viaje") }, (await repo.GetAllConceptosAsync()).Select(c => (c.ID, c.Nombre)));
        // The screen's own list was refreshed with the stored names.
        Assert.Equal(new[] { "Cena", "Viaje" }, ((Mantenimiento_ConceptoViewModel)ventana.DataContext!).Conceptos.Select(c => c.Nombre));
    }

    [AvaloniaFact]
    public async Task Tipos_de_movimiento_stores_what_was_typed_before_Nuevo_once_and_edits_a_double_tapped_row()
    {
        var repo = TestApp.NuevaBase();
        await repo.CreateTipoMovimientoAsync(new TipoMovimiento { Nombre = "Gasto" });
        var ventana = Abrir<Mantenimiento_TipoMovimiento>(vm => vm.AgregarTipoMovimientoCommand.Execute(null));

        // Typed before Nuevo yet saved afterwards, so Nuevo on this screen leaves the name box as
        // typed.
        Escribir(ventana, "Ingrese el nombre", "Ingreso");
        Pulsar(ventana, "Nuevo");
        Pulsar(ventana, "Guardar");
        Pulsar(ventana, "Guardar");
        DobleToque(ventana, "Gasto");
        Escribir(ventana, "Ingrese el nombre", "Egreso");
        Pulsar(ventana, "Guardar");

        Assert.Equal(new[] { (1, "Egreso"), (2, "Ingreso") }, (await repo.GetAllTiposMovimientoAsync()).Select(t => (t.ID, t.Nombre)));
        Assert.Equal(new[] { "Egreso", "Ingreso" }, ((Mantenimiento_TipoMovViewModel)ventana.DataContext!).TipoMovimientos.Select(t => t.Nombre));
    }

    [AvaloniaFact]
    public async Task Departamentos_stores_the_typed_name_and_description_once_and_edits_a_double_tapped_row()
    {
        var repo = TestApp.NuevaBase();
        await repo.CreateDepartamentoAsync(new DepartTrabajo { Nombre = "Ventas", Descripcion = "Tienda" });
        var ventana = Abrir<Mantenimiento_DepartTrabajo>(vm => vm.AgregarDepartamentoCommand.Execute(null));

        Escribir(ventana, "Ingrese el nombre", "Compras");
        Escribir(ventana, "Ingrese la descripción", "Proveedores");
        Pulsar(ventana, "Nuevo");
        Pulsar(ventana, "Guardar");
        Pulsar(ventana, "Guardar");
        DobleToque(ventana, "Ventas");
        Escribir(ventana, "Ingrese el nombre", "Ventas Norte");
        Escribir(ventana, "Ingrese la descripción", "Sucursal");
        Pulsar(ventana, "Guardar");

        // Rows come back by name, not by id: Compras (2) before Ventas Norte (1).
        Assert.Equal(new[] { (2, "Compras", "Proveedores"), (1, "Ventas Norte", "Sucursal") },
            (await repo.GetAllDepartamentosAsync()).Select(d => (d.ID, d.Nombre, d.Descripcion)));
        Assert.Equal(new[] { "Compras", "Ventas Norte" }, ((Mantenimiento_DepartTrabajoViewModel)ventana.DataContext!).GruposTrabajo.Select(d => d.Nombre));
    }

    [AvaloniaFact]
    public void The_buttons_follow_the_blank_checks_and_IsWorking_as_the_form_changes()
    {
        TestApp.NuevaBase();
        foreach (var ventana in new Window[]
        {
            Abrir<Mantenimiento_Concepto>(vm => vm.AgregarConceptoCommand.Execute(null)),
            Abrir<Mantenimiento_TipoMovimiento>(vm => vm.AgregarTipoMovimientoCommand.Execute(null)),
        })
        {
            // Guardar starts disabled with the name empty, and a name of only a space counts as
            // blank too.
            Assert.False(Boton(ventana, "Guardar").IsEffectivelyEnabled);
            Escribir(ventana, "Ingrese el nombre", "Viaje");
            Assert.True(Boton(ventana, "Guardar").IsEffectivelyEnabled);
            Escribir(ventana, "Ingrese el nombre", " ");
            Assert.False(Boton(ventana, "Guardar").IsEffectivelyEnabled);
            Assert.True(Boton(ventana, "Nuevo").IsEffectivelyEnabled);
            ((ViewModelBase)ventana.DataContext!).IsWorking = true;
            // Nuevo ignores the blank name but is disabled while IsWorking is true.
            Assert.False(Boton(ventana, "Nuevo").IsEffectivelyEnabled);
        }

        var departamentos = Abrir<Mantenimiento_DepartTrabajo>(vm => vm.AgregarDepartamentoCommand.Execute(null));
        Escribir(departamentos, "Ingrese el nombre", "Compras");
        // On this screen Nuevo and Cancelar stay disabled until the description is filled as well
        // as the name.
        Assert.False(Boton(departamentos, "Nuevo").IsEffectivelyEnabled);
        Assert.False(Boton(departamentos, "Cancelar").IsEffectivelyEnabled);
        Escribir(departamentos, "Ingrese la descripción", "Proveedores");
        Assert.True(Boton(departamentos, "Nuevo").IsEffectivelyEnabled);
        Assert.True(Boton(departamentos, "Cancelar").IsEffectivelyEnabled);
    }
}
