using System;

namespace eTiling.FileSelector
{

	// Compares two strings with a logical comparison. First alphabetical part is compared, if these are
	// equal then the numerical part will be compared as number. This could also be extended to floating
	// point values.

	public class StringLogicalComparer
	{
		/// <summary>
		/// Order: null, then empty, then strings starting with a non-alphanumeric character, then
		/// the rest. Letters compare case-insensitively and digit runs compare by value. At a
		/// mismatch a digit sorts before a non-digit, and a non-letter before a letter. Example:
		/// "img2" &lt; "img10" &lt; "Img11".
		/// </summary>
		public static int Compare(string s1, string s2)
		{
			if ((s1 == null) && (s2 == null))
			{
				return 0;
			}
			else
			{
				if (s1 == null)
				{
					return -1;		// A null < "a"
				}
				else
				{
					if (s2 == null)
					{
						return 1;	// "a" > null
					}
				}
			}
			if (s1.Equals(String.Empty) && s2.Equals(String.Empty))
			{
				return 0;			// "" = ""
			}
			else
			{
				if (s1.Equals(String.Empty))
				{
					return -1;		// "" < "a"
				}
				else
				{
					if (s2.Equals(String.Empty))
					{
						return 1;	// "a" > ""
					}
				}
			}
			// Both strings contain data, compare the first character and order non-alphanumeric before
			// alphanumeric
			bool bL1 = Char.IsLetterOrDigit(s1, 0);
			bool bL2 = Char.IsLetterOrDigit(s2, 0);
			if (bL1 && (!bL2))
			{
				return 1;			// "a" > "|"
			}
			else
			{
				if ((!bL1) && bL2)
				{
					return -1;		// "|" < "a"
				}
			}
			// Here, now the first character of both strings is alphanumeric.
			int i1 = 0;			// Compare position for s1
			int i2 = 0;			// Compare position for s2
			int iRes = 0;		// Return value

			do
			{
				// Both indices are in range here: the loop runs only while i2 < s2.Length, and an
				// exhausted s1 has already returned.
				bool bN1 = Char.IsDigit(s1, i1);
				bool bN2 = Char.IsDigit(s2, i2);

				if (!bN1 && !bN2)
				{
					// No numerical values
					bL1 = Char.IsLetter(s1, i1);
					bL2 = Char.IsLetter(s2, i2);

					if (bL1 && bL2 || (!bL1 && !bL2))
					{
						// Character strings
						if (bL1 && bL2)
						{
							iRes = Char.ToLower(s1[i1]).CompareTo(Char.ToLower(s2[i2]));
						}
						else
						{
							iRes = s1[i1].CompareTo(s2[i2]);
						}

						if (iRes != 0)
						{
							return iRes;
						}
					}
					else
					{
						// Return -1 if current char from s1 is special char or current char from s2 is
						// alphanumeric.
						if (!bL1 && bL2)
						{
							return -1;
						}
						else
						{
							// Current char from s1 is alphanumeric, s2 is special char
							if (bL1 && !bL2)
							{
								return 1;
							}
						}
					}
				}
				else
				{
					if (bN1 && bN2)
					{
						// Here, the starting point of numerical strings are found ...
						iRes = CompareNum(s1, ref i1, s2, ref i2);
						if (iRes != 0)
						{
							return iRes;
						}
					}
					else
					{
						if (bN1 && !bN2)
						{
							return -1;
						}
						else
						{
							if (!bN1 && bN2)
							{
								return 1;
							}
						}
					}
				}

				i1++;
				i2++;

				if ((i1 >= s1.Length) && (i2 >= s2.Length))
				{
					return 0;		// "abc1"="abc1"
				}
				else
				{
					if (i1 >= s1.Length)
					{
						return -1;	// "abc" < "abc1"
					}
				}
			}
			while (i2 < s2.Length);

			return 1;				// "abc2" > "abc"
		}


		// Comparing numerical parts of the strings. Numerical values are first compared by their
		// length, starting with first non-zero char.
		// Example: 001234 > 00567
		// If the length is equal, then compare will be done character for character.
		// Example: 002345 > 001234
		private static int CompareNum(string s1, ref int i1, string s2, ref int i2)
		{
			int nzStart1 = i1, nzStart2 = i2;		// nz = non-zero
			int end1 = i1, end2 = i2;
			
			ScanNumEnd(s1, i1, out end1, out nzStart1);
			ScanNumEnd(s2, i2, out end2, out nzStart2);
			int start1 = i1;
			// Leaves each index on the last digit of its run, so the i1++ and i2++ at the end of
			// the loop step past the number.
			i1 = end1 - 1;
			int start2 = i2;
			i2 = end2 - 1;

			// A run of only zeros has length 0. Example: "007" against "12" gives lengths 1 and 2,
			// so the result is -1.
			int nzLength1 = end1 - nzStart1;
			int nzLength2 = end2 - nzStart2;

			// Numbers with less digits are always smaller than numbers with more digits
			if (nzLength1 < nzLength2)
			{
				return -1;
			}
			else
			{
				if (nzLength1 > nzLength2)
				{
					return 1;
				}
			}			

			// Non-zero parts are of equal length
			int endL = i1;
			// Equal non-zero lengths keep r inside s2. For zero-length runs the loop body never
			// runs.
			for (int l = nzStart1, r = nzStart2; l <= endL; l++, r++)
			{
				int iResult = s1[l].CompareTo(s2[r]);

				if (iResult != 0)
				{
					return iResult;
				}
				
			}

			// The values are equal here, so total run lengths decide. Example: "a002" against "a2"
			// gives 3 and 1, so the result is -1.
			int one = end1 - start1, two = end2 - start2;

            if (one == two)		// "a002" = "a002"
            {
                return 0;
            }
			
			return (one > two)		// more leading zeros sorts first
                ? -1
                : 1;
		}

		// Scannes a string for numerical values. After return, end hold the exclusive end of the number
		// and nzStart the first non-zero value. E.g. In 00124 nzStart=2 because this is the first non-zero
		// value. end = 5.
		// If there are leading zeros, e.g. "00214", then all are preserved for comparison of total number
		// length. Starting at first non-zero value, the length of "00214" could be equal to "0456"
		private static void ScanNumEnd(string s, int start, out int end, out int nzStart)
		{
			nzStart = start;
			end = start;

			bool bNZ = true;			// Flag for tracking preceding zeros
			// The caller ensures s[start] is a digit. The break at the end of the string is needed
			// because Char.IsDigit throws for an index equal to the length.
			while (Char.IsDigit(s, end))
			{
				if (bNZ && s[end].Equals('0'))
				{
					nzStart++;
				}
				else
				{
					bNZ = false;
				}
                end++;
				if (end >= s.Length)
				{
					break;
				}
			}
		}
	}
}	
