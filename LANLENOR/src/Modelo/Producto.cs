/*
 * Plain data holder for a product: id, name, price, quantity and image bytes.
 */
namespace LANLENOR.Modelo
{
    public class Producto
    {
        public int id { get; set; }
        public string nombre { get; set; }
        public float precio { get; set; }
        public int cantidad { get; set; }
        public byte[] imagen { get; set; }
    }
}
