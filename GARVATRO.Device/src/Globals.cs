/*
 * Helpers for splitting comma-separated parameter text, parsing integers from device reply
 * strings, rounding, a millisecond tick counter and one error slot shared by all callers. The tick
 * counter and the error slot keep static state: the tick base is fixed on the first GetTickCount
 * call, and the error slot keeps the first nonzero error until it is reset with code 0 and
 * position "INIT".
 */
using System;

namespace GARVATRO.Device {
	internal static class Globals {
		private static long firstTickCount = -1L;

		/// <summary>
		/// Returns the text before the first separator and leaves the rest in sges, e.g. "a,b,c"
		/// gives "a" and sges "b,c". With no separator, or a separator as the last character, the
		/// whole remainder is returned and sges becomes "".
		/// </summary>
		public static string Get1Parameter(ref string sges, char cTRENN = ',') {
			int separatorIndex = sges.IndexOf(cTRENN);
			if (separatorIndex == -1) {
				separatorIndex = sges.Length;
			}
			var retval = sges.Substring(0, separatorIndex);
			if (separatorIndex + 1 >= sges.Length) {
				sges = "";
				return retval;
			}
			sges = sges.Substring(separatorIndex + 1, sges.Length - separatorIndex - 1);
			return retval;
		}


		/// <summary>
		/// Start is both input and output: it skips spaces and an optional sign, then reads digits.
		/// For " -42x" with Start 0 it returns -42 and leaves Start at 4. When no digit is found,
		/// Start is set to the negated position to signal failure.
		/// </summary>
		public static int ExtractIntegerValue(ref int Start, ref string s) {
			int value = 0;
			bool negative = false;
			if (Start < 0) {
				Start = -1;
			}
			if (Start >= 0) {
				while (Start < s.Length && s[Start] == ' ') {
					Start++;
				}
				if (Start >= s.Length) {
					Start = -Start;
				}
				else {
					if (s[Start] == '+') {
						Start++;
					}
					else if (s[Start] == '-') {
						Start++;
						negative = true;
					}
					if ((Start >= s.Length) || (s[Start] < '0') || (s[Start] > '9')) {
						Start = -Start;
					}
					else {
						while ((Start < s.Length) && ((s[Start] >= '0') && (s[Start] <= '9'))) {
							value = (value * 10) + (s[Start] - '0');
							Start++;
						}
					}
				}
			}
			if (negative) {
				value = -value;
			}
			return value;
		}
		/// <summary>
		/// Rounds half away from zero at the given decimal place, e.g. Round(-1.25, 1): -12.5
		/// becomes Ceiling(-13.0) = -13, then -1.3.
		/// </summary>
		public static double Round(double Zahl, int Stellen = 0) {
			Zahl *= Math.Pow(10, Stellen);
			if (Zahl >= 0.0) {
				Zahl = Math.Floor((double)(Zahl + 0.5));
			}
			else {
				Zahl = Math.Ceiling((double)(Zahl - 0.5));
			}
			Zahl /= Math.Pow(10, Stellen);
			return Zahl;
		}
		/// <summary>
		/// A '-' counts only at index 0, spaces anywhere are skipped, and parsing stops at the
		/// first other character, so "12 3x" gives 123.
		/// </summary>
		public static int StringToIntBin(string numText) {
			int value = 0;
			bool negative = false;
			int length = numText.Length;
			for (int i = 0; i < length; i++) {
				char c = numText[i];
				if ((i == 0) && (c == '-')) {
					negative = true;
				}
				else {
					if (c == ' ') {
						continue;
					}
					if ((c < '0') || (c > '9')) {
						break;
					}
					value *= 10;
					value += c - '0';
				}
			}
			if (!negative) {
				return value;
			}
			return value * -1;
		}
		public static int iExtractVEwert(string s) {
			if (((s == "") || (s.IndexOf("ERROR") > -1))) {
				return 0;
			}
			int value = StringToIntBin(s);
			if (value < 0) {
				value = -1;
			}
			return value;
		}
		/// <summary>
		/// Only the first five characters are parsed. If parsing fails, TryParse leaves 0, so "abc"
		/// gives 0, while a negative number gives -1.
		/// </summary>
		public static int iExtractCAwert(string s) {
			if (((s == "") || (s.IndexOf("ERROR") > -1))) {
				return 0;
			}
			int result = -1;
			int.TryParse(s.Substring(0, ((s.Length >= 5) ? 5 : s.Length)), out result);
			if (result < 0) {
				result = -1;
			}
			return result;
		}

		/// <summary>
		/// Milliseconds since the first call (Ticks are 100 ns, so /10000), truncated to uint; the
		/// first call returns 0.
		/// </summary>
		public static uint GetTickCount() {
			if (firstTickCount < 0) {
				firstTickCount = DateTime.UtcNow.Ticks;
			}
			return (uint)((DateTime.UtcNow.Ticks - firstTickCount) / 10000);
		}
		/// <summary>
		/// Both directions keep only the low 28 bits of the difference, so a start value ahead of
		/// now yields a negative result.
		/// </summary>
		public static int GetTickCountDiff(uint dwStart) {
			uint now = GetTickCount();
			if (now >= dwStart) {
				return (int)(now - dwStart) & 0x0fffffff;
			}
			return -((int)(dwStart - now) & 0x0fffffff);
		}


		/******
		 * Global Error Receiver
		 */
		private static int iError = 0;
		private static string sErrorPos;
		public static int GetiError() {
			return iError;
		}
		public static string GetsErrorPos() {
			return sErrorPos;
		}
		/// <summary>
		/// The first nonzero error and its position are kept; later errors are ignored until
		/// SetError(0, "INIT") clears the slot.
		/// </summary>
		public static void SetError(int iNeuErr, string sPos = "") {
			if ((iNeuErr == 0) && (sPos == "INIT")) {
				iError = 0;
			}
			if (iError == 0) {
				iError = iNeuErr;
				sErrorPos = sPos;
			}
		}

		/// <summary>
		/// Reports false for every mask.
		/// </summary>
		public static bool DebugFlag(int mask) {
			return false;
		}
	}
}
