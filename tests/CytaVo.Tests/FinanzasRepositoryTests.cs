/*
 * Tests FinanzasRepository on a fresh SQLite file per test: xunit builds a new class instance for
 * every test, so each _repo gets its own temporary file. CrearMovimientoAsync adds a new type,
 * department and concept for every movement it stores, so two calls leave two departments both
 * named Ventas. The tests check the movement round trip, the CSV export and catalogue updates,
 * including the false answer for a row that is not there.
 */
using CytaVo.Models;

namespace CytaVo.Tests;

public class FinanzasRepositoryTests
{
    private readonly FinanzasRepository _repo = new($"Data Source={Path.GetTempFileName()}");

    /// <summary>
    /// Stores one movement with a fixed registration time and returns it with the id the repository
    /// assigned, so tests can compare it with what is read back.
    /// </summary>
    private async Task<Movimiento> CrearMovimientoAsync(string tipo, string concepto, decimal monto, DateTime fecha, string descripcion)
    {
        var movimiento = new Movimiento
        {
            Monto = monto,
            TipoMov = await _repo.CreateTipoMovimientoAsync(new TipoMovimiento { Nombre = tipo }),
            DeptoTrabajo = await _repo.CreateDepartamentoAsync(new DepartTrabajo { Nombre = "Ventas" }),
            Concepto = await _repo.CreateConceptoAsync(new Concepto { Nombre = concepto }),
            FechaMovimiento = fecha,
            FechaRegistro = new DateTime(2026, 12, 1, 9, 30, 0),
            Descripcion = descripcion,
        };
        movimiento.ID = await _repo.CreateMovimientoAsync(movimiento);
        return movimiento;
    }

    [Fact]
    public async Task Movement_is_created_read_updated_and_deleted()
    {
        var movimiento = await CrearMovimientoAsync("Gasto", "Comida", 6450.50m, new DateTime(2026, 11, 6), "Almuerzo");
        // Assert.Equivalent compares member by member, so every field, FechaRegistro included,
        // must come back as written.
        Assert.Equivalent(movimiento, await _repo.GetMovimientoByIdAsync(movimiento.ID));

        movimiento.Monto = 100;
        movimiento.Descripcion = "Taxi";
        // Moved to now only so the read below can show the stored registration date did not follow
        // it.
        movimiento.FechaRegistro = DateTime.Now;
        Assert.True(await _repo.UpdateMovimientoAsync(movimiento));
        var leido = (await _repo.GetAllMovimientosAsync()).Single();
        // The update keeps the registration date set at creation.
        Assert.Equal((100m, "Taxi", new DateTime(2026, 12, 1, 9, 30, 0)), (leido.Monto, leido.Descripcion, leido.FechaRegistro));

        Assert.True(await _repo.DeleteMovimientoAsync(movimiento.ID));
        Assert.Null(await _repo.GetMovimientoByIdAsync(movimiento.ID));
        // With the row gone, a second delete and an update both answer false rather than throw.
        Assert.False(await _repo.DeleteMovimientoAsync(movimiento.ID));
        Assert.False(await _repo.UpdateMovimientoAsync(movimiento));
    }

    [Fact]
    public async Task Export_writes_the_header_and_one_line_per_movement_with_its_names()
    {
        await CrearMovimientoAsync("Gasto", "Comida", 6450, new DateTime(2026, 11, 6), "Almuerzo");
        // The embedded quotes exercise CSV escaping.
        await CrearMovimientoAsync("Ingreso", "Viaje", 100, new DateTime(2026, 12, 1), "Taxi \"nocturno\"");
        var archivo = Path.GetTempFileName();

        // The export returns the path it wrote to.
        Assert.Equal(archivo, await _repo.ExportToCsvAsync(archivo));

        // Semicolon-separated, dates as yyyy-MM-dd, whole amounts without decimals, the
        // description always quoted with inner quotes doubled, and movement 2 (the later date and
        // later insert) listed before movement 1.
        Assert.Equal(new[]
        {
            "ID;FechaMovimiento;Monto;TipoMovimiento;Departamento;Concepto;Descripcion",
            "2;2026-12-01;100;Ingreso;Ventas;Viaje;\"Taxi \"\"nocturno\"\"\"",
            "1;2026-11-06;6450;Gasto;Ventas;Comida;\"Almuerzo\"",
        }, File.ReadAllLines(archivo));
    }

    [Fact]
    public async Task Catalogue_updates_write_an_existing_row_and_answer_false_for_a_missing_one()
    {
        var concepto = new Concepto { Nombre = "Comida" };
        var departamento = new DepartTrabajo { Nombre = "Ventas", Descripcion = "Tienda" };
        var tipo = new TipoMovimiento { Nombre = "Gasto" };
        concepto.ID = await _repo.CreateConceptoAsync(concepto);
        departamento.ID = await _repo.CreateDepartamentoAsync(departamento);
        tipo.ID = await _repo.CreateTipoMovimientoAsync(tipo);
        (concepto.Nombre, departamento.Nombre, departamento.Descripcion, tipo.Nombre) = ("Cena", "Compras", "Oficina", "Ingreso");

        Assert.True(await _repo.UpdateConceptoAsync(concepto));
        Assert.True(await _repo.UpdateDepartamentoAsync(departamento));
        Assert.True(await _repo.UpdateTipoMovimientoAsync(tipo));
        // Single shows no row was added, and Equivalent shows the new values were stored under the
        // same ids.
        Assert.Equivalent(concepto, (await _repo.GetAllConceptosAsync()).Single());
        Assert.Equivalent(departamento, (await _repo.GetAllDepartamentosAsync()).Single());
        Assert.Equivalent(tipo, (await _repo.GetAllTiposMovimientoAsync()).Single());

        // Id 99 matches no row in the fresh file, so each update answers false.
        Assert.False(await _repo.UpdateConceptoAsync(new Concepto { ID = 99, Nombre = "X" }));
        Assert.False(await _repo.UpdateDepartamentoAsync(new DepartTrabajo { ID = 99, Nombre = "X" }));
        Assert.False(await _repo.UpdateTipoMovimientoAsync(new TipoMovimiento { ID = 99, Nombre = "X" }));
    }
}
