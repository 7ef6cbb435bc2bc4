using System;

namespace FileSelector
{
	public class StringLogicalComparer
	{
		/// <summary>
		/// Null sorts before any string and empty before non-empty.
		/// </summary>
		public static int Compare(String s1, String s2)
		{
			//*** Wrapper to StrCmpLogicalW not found on 
			//    Windows ME.

			if (s1 == null && s2 == null) {
				return 0;
			}
			if (s1 == null) {
				return -1;
			}
			if (s2 == null) {
				return 1;
			}
			if (s1.Equals(string.Empty) && s2.Equals(String.Empty)) {
				return 0;
			}
			if (s1.Equals(string.Empty)) {
				return -1;
			}
			if (s2.Equals(string.Empty)) {
				return 1;
			}

			// A string starting with a symbol sorts before one starting with a letter or digit.
			bool s1Letter = Char.IsLetterOrDigit(s1, 0);
			bool s2Letter = Char.IsLetterOrDigit(s2, 0);

			if (s1Letter && !s2Letter) {
				return 1;
			}
			if (!s1Letter && s2Letter) {
				return -1;
			}

			int result;
			int i1 = 0;
			int i2 = 0;
			do {
				bool s1Digit, s2Digit;

				result = 0;
				s1Digit = Char.IsDigit(s1, i1);
				s2Digit = Char.IsDigit(s2, i2);

				if (!s1Digit && !s2Digit) {
					bool s1Char, s2Char;

					s1Char = Char.IsLetter(s1, i1);
					s2Char = Char.IsLetter(s2, i2);

					if ((s1Char && s2Char) || (!s1Char && !s2Char)) {
						if (s1Char && s2Char) {
							// Letters compare without regard to case, while other characters
							// compare by code unit.
							result = Char.ToLower(s1[i1]).CompareTo(Char.ToLower(s2[i2]));
						}
						else {
							result = s1[i1].CompareTo(s2[i2]);
						}

						if (result != 0) {
							return result;
						}
					}
					else if (!s1Char && s2Char) {
						return -1;
					}
					else if (s1Char && !s2Char) {
						return 1;
					}
				}
				else if (s1Digit && s2Digit) {
					result = CompareNum(s1, ref i1, s2, ref i2);

					if (result != 0) {
						return result;
					}
				}
				else if (s1Digit) {
					return -1;
				}
				else if (s2Digit) {
					return 1;
				}

				i1++;
				i2++;

				if ((i1 >= s1.Length) && (i2 >= s2.Length)) {
					return 0;
				}
				else if (i1 >= s1.Length) {
					return -1;
				}
				else if (i2 >= s2.Length) {
					return 1;
				}
			}
			while (true);
		}

		// Compare strings beginning at s1[i1] and s2[i2] as numbers
		// and return the comparison result
		// Updates i1 and i2 as they are passed by reference
		//   to point to the ends of their respective numbers
		private static int CompareNum(String s1, ref int i1, String s2, ref int i2)
		{
			int nzStart1, nzStart2, end1, end2;

			nzStart1 = i1;
			nzStart2 = i2;
			end1 = i1;
			end2 = i2;
			int result;

			ScanNumEnd(s1, i1, ref end1, ref nzStart1);
			ScanNumEnd(s2, i2, ref end2, ref nzStart2);

			int start1 = i1;
			i1 = end1 - 1;
			int start2 = i2;
			i2 = end2 - 1;

			int nzLength1 = end1 - nzStart1;
			int nzLength2 = end2 - nzStart2;

			// Numbers compare by digit count once leading zeros are dropped, so "9" sorts before
			// "10".
			if (nzLength1 < nzLength2) {
				return -1;
			}
			else if (nzLength1 > nzLength2) {
				return 1;
			}
			else {
				int j1 = nzStart1;
				int j2 = nzStart2;

				while (j1 <= i1) {
					result = s1[j1].CompareTo(s2[j2]);
					if (result != 0) return result;
					j1++; j2++;
				}

				int length1 = end1 - start1;
				int length2 = end2 - start2;

				// For equal values, the form with more leading zeros sorts first, so "007" comes
				// before "7".
				if (length1 == length2) {
					return 0;
				}
				else if (length1 > length2) {
					return -1;
				}
				else {
					return 1;
				}
			}
		}

		// Return the end of the number and start of the number with 
		// leading zeros removed
		// The number starts at index start
		// Return values: end - index of number end
		//                nzStart - index of number start with 
		//                   leading zeros removed
		private static void ScanNumEnd(String s, int start, ref int end, ref int 
			nzStart)
		{
			nzStart = start;
			end = start;
			bool countZeros = true;

			// end stops one past the last digit. An all-zero run sets nzStart to end, which gives
			// a significant length of 0.
			while (Char.IsDigit(s, end)) {
				if (countZeros && s[end].Equals('0')) {
					nzStart++;
				}
				else {
					countZeros = false;
				}

				end++;

				if (end >= s.Length)
					break;
			}

			return;
		}
	}
}
