/*
 * Maps quality levels to numbers ten apart, where higher quality gets the smaller number.
 */
namespace Telrorix.MFile {
    /// <summary>
    ///  压缩质量
    /// </summary>
    public enum VideoQuality {
        Highest = 5,
        High = 15,
        Middle = 25,
        Low = 35,
        Lowest = 45
    }
}
