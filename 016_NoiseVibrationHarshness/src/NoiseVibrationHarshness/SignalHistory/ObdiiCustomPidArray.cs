/*
 * Writes one captured OBD-II custom PID and its recorded points to a binary stream and reads them
 * back. Saving writes the PID definition as a length-prefixed XML string, then a block named
 * "data" holding X,Y double pairs, then an empty-named block. Loading reads in the same order: the
 * XML first, then blocks until one with an empty name, so that trailing block is the terminator.
 * Saving is static and takes its inputs as arguments, while loading fills this instance's two
 * properties.
 */
using System.Collections.Generic;
using BrivaVik;
using TorleLia;
using BrivaVik.Signals;
using Newtonsoft.Json;
using Velbebex.Automotive.OBD;
using System.IO;
using System.Collections.Immutable;
using Velbebex.Automotive.OBD.Commands;
using System.Xml;

namespace NoiseVibrationHarshness.SignalHistory
{
	public class ObdiiCustomPidArray
	{

		public ObdiiCustom ObdiiCustom { get; set ; }
		public ImmutableList<PointD> RecordedPidData { get; set ; }

		static public void SaveToBinaryWriter( BinaryWriter bw, ImmutableList<PointD> recordedPidData, ObdiiCustom obdiiCustom )
		{
			string xmlString = ObdiiToXml( obdiiCustom );
			bw.Write( xmlString );

			var blockWriter = new MelnoZa.Common.BinaryWriterNamedDataBlockWriter( bw, "data" );
			blockWriter.Start();
			foreach( var pointD in recordedPidData ) {
				bw.Write( pointD.X );
				bw.Write( pointD.Y );
			}
			blockWriter.End();

			blockWriter = new MelnoZa.Common.BinaryWriterNamedDataBlockWriter( bw, string.Empty ); // start trailing empty block
			blockWriter.WriteEmptyBlock();
		}

		public void LoadFromBinaryReader( BinaryReader binaryReader )
		{
			var newPidData = new List<PointD>();
			var xmlString = binaryReader.ReadString();
			LoadObdiiCustomFromXML( xmlString );

			MelnoZa.Common.BinaryReaderNamedDataBlockReader adjacentBlock;
			do {
				adjacentBlock = new MelnoZa.Common.BinaryReaderNamedDataBlockReader( binaryReader );
				if( adjacentBlock.BlockName == "data" ) {
					// Each point is two doubles (16 bytes), so a 160-byte data block yields 10
					// points; the integer division drops any leftover partial point.
					int countItems = (int)(adjacentBlock.DataSize / (2 * sizeof( System.Double )));
					adjacentBlock.SeekToDataInStream();
					newPidData.Capacity = countItems;
					for( ; countItems > 0; --countItems ) {
						double xValue = binaryReader.ReadDouble();
						double yValue = binaryReader.ReadDouble();
						var newPointD = new PointD( xValue, yValue );
						newPidData.Add( newPointD );
					}
				}
				// Called for data and non-data blocks alike, so blocks with other names are passed
				// over rather than parsed.
				adjacentBlock.SeekToNextByteAfterBlockInStream();
			}
			while( adjacentBlock.BlockName != string.Empty );

			// Points from every data block are appended in order; the property is replaced only
			// once the terminating block has been reached.
			RecordedPidData = newPidData.ToImmutableList();

			//---------- Inner Functions ----------

			// Produces an exception if anything goes wrong with load
			void LoadObdiiCustomFromXML( string xml )
			{
				var doc = new XmlDocument();
				doc.LoadXml( xml );
				_ = doc.SelectSingleNode( "CapturedObdiiData" ) ?? throw new System.Exception( "Loading ObdiiCustomPidArray XML failed - node missing: CapturedObdiiData" );
				var pidNode = doc.SelectSingleNode( "CapturedObdiiData" ).SelectSingleNode( "ObdiiPid" ) ?? throw new System.Exception( "Loading ObdiiCustomPidArray XML failed - node missing: ObdiiPid" );
				var obdiiCustom = ObdiiCustom.CreateFromXml( pidNode, ObdiiPropertySet.PrimaryDefinition, out ObdiiPidXmlNodeErrorDetails nodeErrMsg  ) ?? throw new System.Exception( "Loading ObdiiCustomPidArray XML failed - node contents incomplete or invalid: ObdiiPid" );
				ObdiiCustom = obdiiCustom;
			}

		}

		/// <summary>
		/// Wraps the PID's XML in a CapturedObdiiData element, which is the node the loader
		/// requires, and omits the XML declaration so the string holds only that element.
		/// </summary>
		static string ObdiiToXml( ObdiiCustom thePid )
		{
			var xmlString = new System.Text.StringBuilder();
			var settings = new XmlWriterSettings {
				OmitXmlDeclaration = true
			};
			using( XmlWriter xw = XmlWriter.Create( xmlString, settings ) ) {
				xw.WriteStartElement( "CapturedObdiiData" );
				thePid.SaveAsXml( xw, ObdiiPropertySet.PrimaryDefinition );
				xw.WriteEndElement();
			}
			return xmlString.ToString();
		}

	}
}
