namespace Invent.Calibrations
{
    /// <summary>
    /// One calibration table: Count copies of SizeX × SizeY bytes from Offset in the tables area.
    /// </summary>
    public class InventTableDesc
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public int Count { get; set; }
        public int SizeX { get; set; }
        public int SizeY { get; set; }
        public int Offset { get; set; }
    }
}
