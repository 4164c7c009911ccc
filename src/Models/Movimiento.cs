namespace CytaVo.Models;

/// <summary>
/// A row of Movimientos; TipoMov, DeptoTrabajo and Concepto hold the ids of its catalogue rows.
/// </summary>
public class Movimiento
{
    public int ID { get; set; }
    public decimal Monto { get; set; }
    public int TipoMov { get; set; }
    public int DeptoTrabajo { get; set; }
    public DateTime FechaMovimiento { get; set; }
    public DateTime FechaRegistro { get; set; }
    public int Concepto { get; set; }
    public string? Descripcion { get; set; }
}
