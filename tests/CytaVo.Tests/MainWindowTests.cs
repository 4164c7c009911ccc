using Avalonia.Headless.XUnit;
using CytaVo.Models;
using CytaVo.ViewModels;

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
        foreach (var dia in new[] { 5, 20, 12 })
            await repo.CreateMovimientoAsync(new Movimiento { Monto = dia, TipoMov = tipo, DeptoTrabajo = depto, Concepto = concepto, FechaMovimiento = new DateTime(2026, 11, dia), FechaRegistro = DateTime.Now });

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

        Assert.False(window.IsVisible);
        Assert.DoesNotContain(window, TestApp.Lifetime.Windows);
    }
}
