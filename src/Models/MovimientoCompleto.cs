namespace CytaVo.Models;

/// <summary>
/// A movement joined with the names of its type, department and concept; the members follow the
/// aliases of FinanzasRepository.GetAllMovimientosCompletosAsync.
/// </summary>
public class MovimientoCompleto
{
    public int ID { get; set; }
    public decimal Monto { get; set; }
    public DateTime FechaMovimiento { get; set; }
    public DateTime FechaRegistro { get; set; }
    public string? Descripcion { get; set; }
    public int TipoMovID { get; set; }
    public string TipoMovNombre { get; set; } = "";
    public int DeptoTrabajoID { get; set; }
    public string DeptoTrabajoNombre { get; set; } = "";
    public int ConceptoID { get; set; }
    public string ConceptoNombre { get; set; } = "";
}
