namespace CytaVo.ViewModels;

/// <summary>
/// A movement as the Agregar Movimiento form fills it in, before it is stored.
/// </summary>
public class MovimientoViewModel : ViewModelBase
{
    public int ID { get; set; }
    public DateTime FechaMovimiento { get; set; }
    public int DepartTrabajoID { get; set; }
    public int TipoMovID { get; set; }
    public int ConceptoID { get; set; }
    public decimal Monto { get; set; }
    public string? Descripcion { get; set; }
}
