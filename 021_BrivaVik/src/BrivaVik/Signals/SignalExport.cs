/*
 * Writes signals to delimited text files: comma-separated through ToCSV, tab-separated through
 * ToTSV. Those wrappers only choose the delimiter and forward to the ToDelimitedTextFile overload
 * that matches the signal type. Each writer creates or overwrites the file, writes quoted header
 * cells, then writes one line per sample index. Each line is built by string concatenation, with
 * numbers formatted by their default ToString.
 */
using System;
using System.IO;
using System.Collections.Generic;

namespace BrivaVik.Signals
{
	/// <summary>
	/// Summary description for SignalExport.
	/// </summary>
	public static class SignalExport
	{
		public static void ToCSV ( string filename, string xTitle, string yTitle, Signal s )
		{
			ToDelimitedTextFile ( filename, xTitle, yTitle, ',', s );
		}
		public static void ToCSV ( string filename, IList<Signal1> s )
		{
			ToDelimitedTextFile ( filename, "", ',', s );
		}
		public static void ToCSV ( string filename, params Signal1[] s )
		{
			ToDelimitedTextFile ( filename, "", ',', s );
		}
		public static void ToCSV ( string filename,  string xTitle, params Signal1 [] s )
		{
			ToDelimitedTextFile ( filename, xTitle, ',', s );
		}
		public static void ToCSV ( string filename, string xTitle, IList<Signal1> s )
		{
			ToDelimitedTextFile ( filename, xTitle, ',', s );
		}
		public static void ToCSV ( string filename, XYSignalD s )
		{
			ToDelimitedTextFile ( filename, ',', s );
		}
		public static void ToCSV ( string filename, params XYSignalD[] s)
		{
			ToDelimitedTextFile ( filename, ',', s );
		}
		public static void ToTSV ( string filename, string xTitle, string yTitle, Signal s)
		{
			ToDelimitedTextFile ( filename, xTitle, yTitle, '\t', s );
		}
		public static void ToTSV ( string filename, string xTitle, params Signal1 [] s)
		{
			ToDelimitedTextFile ( filename, xTitle, '\t', s );
		}
		/// <summary>
		/// Writes one X/Y column pair. For SignalS, X is OffsetX + i * ScaleX and Y is OffsetY +
		/// Data[i] * ScaleY. For example, OffsetX 0, ScaleX 0.5 and i 4 give X = 2. SignalUS uses
		/// its own ConvertX and GetValue instead.
		/// </summary>
		public static void ToDelimitedTextFile ( string filename, string xTitle, string yTitle, char delimitor, Signal s )
		{
			StreamWriter sw = null;
			try
			{
		 		sw = File.CreateText ( filename );
				sw.WriteLine ( "\"" + xTitle + "\"" + delimitor + "\"" + yTitle + "\"" );
				if (s is SignalS)
				{
					SignalS ss = (SignalS)s;
					for ( int i = 0; i < s.Data.Length; ++i )
					{
						sw.WriteLine ( ( ss.OffsetX + i * ss.ScaleX ).ToString() +
							 delimitor + ( ss.OffsetY + ss.Data[i] * ss.ScaleY ).ToString ());
					}
				}
				else if (s is SignalUS)
				{
					SignalUS ss = (SignalUS)s;
					for ( int i = 0; i < s.Data.Length; ++i )
					{
						sw.WriteLine ( ss.ConvertX(i).ToString() +
							 delimitor + ss.GetValue(i).ToString ());
					}
				}
				else
				{
					// The header row is already written at this point, and the finally block still
					// closes the writer, so the file is left holding only the header.
					throw(new NotSupportedException ( "SignalExport.ToDelimitedTextFile. Unknown Signal type:" + s.GetType().Name+"."  ));
				}
			}
			finally
			{
				if ( sw != null ) sw.Close ();
			}
		}
		public static void ToDelimitedTextFile ( string filename, string xTitle, char delimitor, IList<Signal1> l )
		{
			// Only one X column is written, taken from the first non-null signal, so all non-null
			// signals must share ScaleX, OffsetX and Length.
			if ( SomeScalesDiffer ( l ) )
			{
				throw new ArgumentException ( "One or more scaling parameters differ. Export to 'CSV' file is not possible. Use 'Text' files instead." );
			}
			using ( StreamWriter sw = File.CreateText ( filename ) )
			{
				int firstNotNullIndex = -1;
				// First header row holds xTitle, then each signal's Text. Null entries get an
				// empty quoted cell so the columns stay aligned with the data rows.
				string hdrTxt = "\"" + xTitle + "\"";
				for ( int j = 0; j < l.Count; ++j )
				{
					string text = "";
					if ( l[j] != null )
					{
						text = l[j].Text;
						if ( firstNotNullIndex == -1 ) firstNotNullIndex = j;
					}
					hdrTxt += delimitor + "\"" + text + "\"";
				}
				sw.WriteLine ( hdrTxt );
				// Second header row starts with the first non-empty X quantity found among the
				// signals, followed by each signal's Y quantity.
				string quantityX = "";
				for ( int j = 0; j < l.Count; ++j )
				{
					if ( l[j] != null && l[j].UnitX != null && l[j].UnitX.Quantity != null && l[j].UnitX.Quantity != "" )
					{
						quantityX = l[j].UnitX.Quantity;
						break;
					}
				}
				hdrTxt = "\"" + quantityX + "\"";
				for ( int j = 0; j < l.Count; ++j )
				{
					string qualityY = "";
					if ( l[j] != null && l[j].UnitY != null && l[j].UnitY.Quantity != null )
					{
						qualityY = l[j].UnitY.Quantity;
					}
					hdrTxt += delimitor + "\"" + qualityY + "\"";
				}
				sw.WriteLine ( hdrTxt );

				// The row count and X values come from the first non-null signal. SomeScalesDiffer
				// has already ensured that every other signal matches it. A null entry contributes
				// an empty cell in every row.
				for ( int i = 0; i < l[firstNotNullIndex].Length; ++i )
				{
					hdrTxt = l[firstNotNullIndex].ConvertX(i).ToString();
					for ( int j = 0; j < l.Count; ++j )
					{
						if ( l[j] != null )
						{
							hdrTxt = hdrTxt + delimitor +
								l[j].GetValue ( i );
						}
						else
						{
							hdrTxt = hdrTxt + delimitor + "";
						}
					}
					sw.WriteLine ( hdrTxt );
				}
			}
		}
		/// <summary>
		/// Each signal contributes an X and a Y column, both quoted. Null entries after the first
		/// are left out of both header and rows, so their columns disappear rather than staying
		/// empty. The row count comes from s[0]. A later signal that is shorter gets empty quoted
		/// pairs once its index runs past its DataLength.
		/// </summary>
		public static void ToDelimitedTextFile ( string filename, char delimitor, params XYSignalD[] s )
		{
			using ( StreamWriter sw = File.CreateText ( filename ) )
			{
				if ( s.Length > 0 )
				{
					string headerRowText = "\"" + s[0].UnitX.Quantity + "\"" + delimitor + "\"" + s[0].UnitY.Quantity + "\"";
					for ( int j = 1; j < s.Length; ++j )
					{
						if ( s[j] != null )
						{
							headerRowText = headerRowText + delimitor +
								"\"" + s[j].UnitX.Quantity + "\"" + delimitor +
								"\"" + s[j].UnitY.Quantity + "\"";
						}
					}
					sw.WriteLine ( headerRowText );

					for ( int i = 0; i < s[0].Length; ++i )
					{
						string dataRowText = XYChDataToString ( s[0], i, delimitor );
						for ( int j = 1; j < s.Length; ++j )
						{
							if ( s[j] != null )
							{
								dataRowText += delimitor + XYChDataToString ( s[j], i, delimitor );
							}
						}
						sw.WriteLine ( dataRowText );
					}
				}
			}
		}
		public static void ToDelimitedTextFile ( string filename, char delimitor, XYSignalD s )
		{
			using ( StreamWriter sw = File.CreateText ( filename ) )
			{
				sw.WriteLine ( "\"" + s.UnitX.Quantity + "\"" + delimitor + "\"" + s.UnitY.Quantity + "\"" );
				for ( int i = 0; i < s.DataLength; ++i )
				{
					sw.WriteLine ( XYChDataToString ( s, i, delimitor ) );
				}
			}
		}
		/// <summary>
		/// Fallback for an XYSignal that is not an XYSignalD: it yields an empty quoted pair,
		/// keeping the row's column count unchanged.
		/// </summary>
		private static string XYChDataToString ( XYSignal a, int i, char delimitor )
		{
			if ( a is XYSignalD )
			{
				return XYChDataToString ( a as XYSignalD, i, delimitor );
			}
			return "\"" + "\"" + delimitor + "\"" + "\"";
		}
		private static string XYChDataToString ( XYSignalD a, int i, char delimitor )
		{
			// An index outside 0 to DataLength-1 produces an empty quoted pair. This keeps rows of
			// unequal-length signals the same width.
			if ( i >= 0 )
			{
				if ( i < a.DataLength )
				{
					return "\"" + a.Data[i].X + "\"" + delimitor +
						"\"" + a.Data[i].Y + "\"";
				}
			}
			return "\"" + "\"" + delimitor + "\"" + "\"";
		}
		private static bool SomeScalesDiffer ( IList<Signal1> l )
		{
			// NaN marks a value not yet seeded. The first non-null signal fills all three values,
			// and every later non-null signal is compared exactly with !=. So ScaleX 0.1 against
			// 0.1000001 counts as differing, and null entries are ignored.
			double scaleX = double.NaN, offsetX = double.NaN, length = double.NaN;
			for ( int i = 0; i < l.Count; ++i )
			{
				if ( l[i] != null )
				{
					if ( double.IsNaN ( scaleX ) )
					{
						scaleX = l[i].ScaleX;
					}
					else if ( scaleX != l[i].ScaleX ) return true;
					if ( double.IsNaN ( offsetX ) )
					{
						offsetX = l[i].OffsetX;
					}
					else if ( offsetX != l[i].OffsetX ) return true;
					if ( double.IsNaN ( length ) )
					{
						length = l[i].Length;
					}
					else if ( length != l[i].Length ) return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Each signal gets its own time column, computed from its own OffsetX + i * ScaleX, so
		/// signals with different scaling can share a file. Rows run for s[0]'s length: later
		/// signals that are shorter get two empty cells, and samples beyond s[0]'s length are not
		/// written.
		/// </summary>
		public static void ToDelimitedTextFile ( string filename, char delimitor, params Signal1[] s )
		{
			StreamWriter sw = null;
			try
			{
				sw = File.CreateText ( filename );
				// Each signal takes two header cells ("time", text), one above each of its two
				// data cells per row.
				string params1 = "\"time\"" + delimitor + "\"" + s[0].Text + "\"";
				for ( int j = 1; j < s.Length; ++j )
				{
					params1 = params1 + delimitor +
						"\"time\"" + delimitor + "\"" + s[j].Text + "\"";
				}
				sw.WriteLine ( params1 );

				for ( int i = 0; i < s[0].Data.Length; ++i )
				{
					if ( s[0].Data.Length > i )
					{
						params1 = ( s[0].OffsetX + i * s[0].ScaleX ).ToString () +
							delimitor + s[0].GetValue ( i ).ToString ();
					}
					else
					{
						params1 = delimitor.ToString ();
					}
					for ( int j = 1; j < s.Length; ++j )
					{
						if ( s[j].Data.Length > i )
						{
							params1 = params1 + delimitor +
								( s[j].OffsetX + i * s[j].ScaleX ) +
								delimitor + s[j].GetValue ( i ).ToString ();
						}
						else
						{
							// Two delimiters leave both the time and value cells of this signal
							// empty, so the following columns stay in place.
							params1 = params1 + delimitor + delimitor;
						}
					}
					sw.WriteLine ( params1 );
				}
			}
			finally
			{
				if ( sw != null ) sw.Close ();
			}
		}

	}
}
