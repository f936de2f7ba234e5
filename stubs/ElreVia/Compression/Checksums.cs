// Stand-in of the ElreVia IDE: PELTELOR.ElreVia.Compression.Checksums.Crc32, handing the work on to System.IO.Hashing.
namespace PELTELOR.ElreVia.Compression.Checksums
{
	public class Crc32
	{
		readonly System.IO.Hashing.Crc32 _crc = new System.IO.Hashing.Crc32();

		public void Update(byte[] buffer)
		{
			_crc.Append(buffer);
		}

		public long Value
		{
			get { return _crc.GetCurrentHashAsUInt32(); }
		}
	}
}
