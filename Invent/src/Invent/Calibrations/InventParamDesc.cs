namespace Invent.Calibrations
{
    /// <summary>
    /// One parameter block: read and written by its Id, Size bytes long.
    /// </summary>
    public class InventParamDesc
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public int Size { get; set; }
    }
}
