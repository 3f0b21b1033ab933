/*
 * Converts floats to bytes and back with BitConverter, four bytes per float in the machine's byte
 * order. It also packs whole float arrays into one flat blob and unpacks them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DataModel
{
	public static class Extensions
	{
		public static byte[] ToByteArray(this float f)
		{
			return BitConverter.GetBytes(f);
		}

		public static float FromByteArray(this byte[] inputs)
		{
			// Reads only the first four bytes; BitConverter throws if fewer are given.
			return BitConverter.ToSingle(inputs, 0);
		}

		public static byte[] ToFloatBlob(this float[] inputs)
		{
			var result = new List<byte>();

			foreach (var input in inputs)
			{
				var bytes = input.ToByteArray();
				foreach (var bt in bytes)
				{
					result.Add(bt);
				}
			}
			return result.ToArray();
		}

		public static float[] FromFloatBlob(this byte[] inputs)
		{
			// Trailing bytes beyond a multiple of four are ignored: a 10-byte blob yields 2
			// floats.
			int count = inputs.Length / 4;
			var result = new List<float>();

			for (int i = 0; i < count; i++)
			{
				var bytes = new byte[4];
				for (int j = 0; j < 4; j++)
				{
					bytes[j] = inputs[i * 4 + j];
				}

				result.Add(bytes.FromByteArray());
			}
			return result.ToArray();
		}

	}
}
