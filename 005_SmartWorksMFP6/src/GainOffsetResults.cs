/*
 * Holds the integer offset and double gain for each of the red, green and blue channels.
 */
namespace SmartWorks_MFP6
{
	public class GainOffsetResults
	{
		public GainOffsetResults()
		{

		}
		public int redOffset;
		public double redGain;
		public int greenOffset;
		public double greenGain;
		public int blueOffset;
		public double blueGain;
	}
}
