/*
 * Movement-type catalogue row; a new one starts active with an empty name.
 */
namespace CytaVo.Models;

public class TipoMovimiento
{
    public int ID { get; set; }
    public string Nombre { get; set; } = "";
    public bool IsActive { get; set; } = true;
}
