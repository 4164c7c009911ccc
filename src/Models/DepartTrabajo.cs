/*
 * Department catalogue row with optional description; new rows start active and unnamed.
 */
namespace CytaVo.Models;

public class DepartTrabajo
{
    public int ID { get; set; }
    public string Nombre { get; set; } = "";
    public string? Descripcion { get; set; }
    public bool IsActive { get; set; } = true;
}
