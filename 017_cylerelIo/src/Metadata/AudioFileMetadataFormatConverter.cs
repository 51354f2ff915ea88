/*
 * Translates audio-file metadata between the Aiff, Flac, Id3v1, Id3v2, Vorbis and Wave format
 * objects. ConvertTo converts a single object, choosing the converter from the exact runtime type
 * of the source and the requested target type. CreateConvertedMetadata instead reads the blocks
 * that belong to a file's current AudioFormat and adds the blocks the target container expects,
 * such as Id3v1 plus Id3v2 for Mp3 or Flac plus Vorbis for Flac. The private pair converters share
 * four pairs of parallel static tables that map text-field ids to each other or to Vorbis comment
 * names by index. A binary user-data block with id 1196774228 moves between formats: as copied
 * bytes in Aiff and Wave chunks, as an Id3v2 encapsulated object described as "Cylerel Data
 * Object", or Base64-encoded in a Vorbis comment of that name.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace cylerel.Io.Metadata
{
	internal class AudioFileMetadataFormatConverter
	{
		/// <summary>
		/// Parallel to AiffTextChunkToVorbisComment_Vorbis: the id at index i pairs with the
		/// comment name at the same index. AiffToVorbis reads with these ids and writes those
		/// names, while VorbisToAiff and FlacAndVorbisToAiff go the opposite way. Both arrays must
		/// therefore keep the same length and order.
		/// </summary>
		private static readonly int[] AiffTextChunkToVorbisComment_Aiff = new int[]
		{
			677587232, // Copyright
			1096111176, // Artist
			1312902469, // Title
			1095650895 // Comment
		};
		/// <summary>
		/// Comment names paired by index with AiffTextChunkToVorbisComment_Aiff. The loops in
		/// VorbisToAiff and FlacAndVorbisToAiff run over this array's length and index the id array
		/// with the same i. An entry added here without its partner there would throw
		/// IndexOutOfRangeException.
		/// </summary>
		private static readonly string[] AiffTextChunkToVorbisComment_Vorbis = new string[]
		{
			"COPYRIGHT",     // 0 - copyright
			"ARTIST",        // 1 - artist
			"TITLE",         // 2 - title
			"COMMENT"        // 3 - comment
		};
		/// <summary>
		/// Id3v2 text-field ids paired by index with Id3v2TextToVorbisComment_Vorbis. Id3v2ToVorbis
		/// loops over this array and VorbisToId3v2 loops over the name array, each indexing the
		/// other, so the twelve entries on each side must stay aligned.
		/// </summary>
		private static readonly int[] Id3v2TextToVorbisComment_Id3v2 = new int[]
		{
			1413565506, // Album/Movie/Show title
			1414546737, // Lead artist(s)/Lead performer(s)/Soloist(s)/Performing group
			1413697357, // Composer
			1413697360, // Copyright message
			1413763651, // Date of recording
			1414546739, // Conductor
			1413828163, // Encoded by
			1414746949, // Encoded using
			1414746691, // ISRC
			1414550850, // Publisher
			1414091826, // Title/songname/content description
			1414677323, // Track number/Position in set
		};
		/// <summary>
		/// Vorbis names for the Id3v2 ids above, matched by position. For example, index 0 pairs
		/// the first id with ALBUM: Id3v2ToVorbis writes that field as ALBUM, and VorbisToId3v2
		/// sends ALBUM back to the same id.
		/// </summary>
		private static readonly string[] Id3v2TextToVorbisComment_Vorbis = new string[]
		{
			"ALBUM",
			"ARTIST",
			"COMPOSER",
			"COPYRIGHT",
			"DATE",
			"DIRECTOR",
			"ENCODED_BY",
			"ENCODED_USING",
			"ISRC",
			"ORGANIZATION",
			"TITLE",
			"TRACKNUMBER"
		};
		/// <summary>
		/// Wave list-info ids paired by index with WaveListInfoToId3v2Text_Id3v2. WaveToId3v2 reads
		/// each id here and writes the value to the Id3v2 field at the same index, and Id3v2ToWave
		/// runs the other way; both arrays hold ten entries.
		/// </summary>
		private static readonly int[] WaveListInfoToId3v2Text_Wave = new int[]
		{
			1414676809, // IART
			1347371849, // ICOP
			1414743113, // IDST
			1129203017, // IENC
			1398099273, // IMUS
			1296125513, // INAM
			1346982473, // IRIP
			1280592212, // TITL
			1196576596, // TORG
			1262703188  // TRCK
		};
		/// <summary>
		/// Some ids repeat in this array: 1413828163, 1414091826 and 1414677323 each occur twice.
		/// In Id3v2ToWave, one Id3v2 field is therefore read twice and its value stored under two
		/// Wave ids. In WaveToId3v2, two Wave values are passed to SetTextField for the same Id3v2
		/// field, the later index after the earlier.
		/// </summary>
		private static readonly int[] WaveListInfoToId3v2Text_Id3v2 = new int[]
		{
			1414546737, // lead performer/soloist/duo
			1413697360, // TCOP
			1414677323, // Track number
			1413828163, // TENC
			1414546738, // TPE2
			1414091826, // TIT2
			1413828163, // TENC
			1414091826, // Title
			1414550850, // TPUB
			1414677323  // TRCK
		};
		/// <summary>
		/// Wave list-info ids paired by index with WaveListInfoToVorbisComment_Vorbis; both arrays
		/// hold fifteen entries. The IART id appears at index 0 and index 8. As a result,
		/// WaveToVorbis copies one artist value to both ARTIST and PERFORMER, and VorbisToWave
		/// writes both of those comments to that single id, PERFORMER after ARTIST.
		/// </summary>
		private static readonly int[] WaveListInfoToVorbisComment_Wave = new int[]
		{
			1414676809, // IART
			1414349641, // ICMT
			1280464212, // TURL
			1347371849, // ICOP
			1129203017, // IENC
			1413894985, // ISFT
			1094930252, // LOCA
			1196576596, // TORG
			1414676809, // IART
			1330794569, // IPRO
			1296125513, // INAM
			1146241865, // ICRD
			1230133065, // IWRI
			1262703188, // TRCK
			1380275796  // TVER
		};
		/// <summary>
		/// Comment names read by VorbisToWave and FlacAndVorbisToWave and written by WaveToVorbis;
		/// entry i corresponds to the Wave id at index i of the array above.
		/// </summary>
		private static readonly string[] WaveListInfoToVorbisComment_Vorbis = new string[]
		{
			"ARTIST", // ( Artist )
			"COMMENT", // ( Commments )
			"CONTACT", // ( Contact information )
			"COPYRIGHT", // ( Copyright )
			"ENCODED_BY", // ( Engineer )
			"ENCODED_USING", // ( Product )
			"LOCATION", // ( Location )
			"ORGANIZATION", // ( Organization )
			"PERFORMER", // ( Performer )
			"PRODUCER", // ( Producer )
			"TITLE", // ( Track title )
			"DATE", // ( Year of production )
			"COMPOSER", // ( Who made the song )
			"TRACKNUMBER", // ( Track number )
			"VERSION"  // ( Version )
		};

		public AudioFileMetadataFormatConverter()
		{
		}

		/// <summary>
		/// Dispatches on TargetType and on the exact runtime type of Source, comparing Type objects
		/// with ==, so a subclass of a format type matches no branch. A null Source throws
		/// NullReferenceException at the first GetType call, provided TargetType is one of the six
		/// handled types; otherwise Source is never touched and null is returned.
		/// </summary>
		public static AudioFileMetadataFormat ConvertTo(AudioFileMetadataFormat Source, Type TargetType)
		{
			AudioFileMetadataFormat afmf = null;
			// Each target branch tests every other format as a source but leaves out the target's
			// own type. Converting an object to its own type therefore returns the null that afmf
			// starts with, like any pair with no branch.
			if (TargetType == typeof(AudioFileMetadataFormatAiff))
			{
				if (Source.GetType() == typeof(AudioFileMetadataFormatFlac))
				{
					afmf = AudioFileMetadataFormatConverter.FlacToAiff((AudioFileMetadataFormatFlac)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v1))
				{
					afmf = AudioFileMetadataFormatConverter.Id3v1ToAiff((AudioFileMetadataFormatId3v1)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v2))
				{
					afmf = AudioFileMetadataFormatConverter.Id3v2ToAiff((AudioFileMetadataFormatId3v2)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatVorbis))
				{
					afmf = AudioFileMetadataFormatConverter.VorbisToAiff((AudioFileMetadataFormatVorbis)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatWave))
				{
					afmf = AudioFileMetadataFormatConverter.WaveToAiff((AudioFileMetadataFormatWave)Source);
				}
			}
			else if (TargetType == typeof(AudioFileMetadataFormatFlac))
			{
				if (Source.GetType() == typeof(AudioFileMetadataFormatAiff))
				{
					afmf = AudioFileMetadataFormatConverter.AiffToFlac((AudioFileMetadataFormatAiff)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v1))
				{
					AudioFileMetadataFormatId3v1 s = (AudioFileMetadataFormatId3v1)Source;
					afmf = new AudioFileMetadataFormatFlac();
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v2))
				{
					AudioFileMetadataFormatId3v2 s = (AudioFileMetadataFormatId3v2)Source;
					afmf = new AudioFileMetadataFormatFlac();
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatVorbis))
				{
					AudioFileMetadataFormatVorbis s = (AudioFileMetadataFormatVorbis)Source;
					afmf = new AudioFileMetadataFormatFlac();
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatWave))
				{
					afmf = AudioFileMetadataFormatConverter.WaveToFlac((AudioFileMetadataFormatWave)Source);
				}
			}
			else if (TargetType == typeof(AudioFileMetadataFormatId3v1))
			{
				if (Source.GetType() == typeof(AudioFileMetadataFormatAiff))
				{
					afmf = AudioFileMetadataFormatConverter.AiffToId3v1((AudioFileMetadataFormatAiff)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatFlac))
				{
					AudioFileMetadataFormatFlac s = (AudioFileMetadataFormatFlac)Source;
					afmf = new AudioFileMetadataFormatId3v1();
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v2))
				{
					afmf = AudioFileMetadataFormatConverter.Id3v2ToId3v1((AudioFileMetadataFormatId3v2)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatVorbis))
				{
					afmf = AudioFileMetadataFormatConverter.VorbisToId3v1((AudioFileMetadataFormatVorbis)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatWave))
				{
					afmf = AudioFileMetadataFormatConverter.WaveToId3v1((AudioFileMetadataFormatWave)Source);
				}
			}
			else if (TargetType == typeof(AudioFileMetadataFormatId3v2))
			{
				if (Source.GetType() == typeof(AudioFileMetadataFormatAiff))
				{
					afmf = AudioFileMetadataFormatConverter.AiffToId3v2((AudioFileMetadataFormatAiff)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatFlac))
				{
					afmf = AudioFileMetadataFormatConverter.FlacToId3v2((AudioFileMetadataFormatFlac)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v1))
				{
					afmf = AudioFileMetadataFormatConverter.Id3v1ToId3v2((AudioFileMetadataFormatId3v1)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatVorbis))
				{
					afmf = AudioFileMetadataFormatConverter.VorbisToId3v2((AudioFileMetadataFormatVorbis)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatWave))
				{
					afmf = AudioFileMetadataFormatConverter.WaveToId3v2((AudioFileMetadataFormatWave)Source);
				}
			}
			else if (TargetType == typeof(AudioFileMetadataFormatVorbis))
			{
				if (Source.GetType() == typeof(AudioFileMetadataFormatAiff))
				{
					afmf = AudioFileMetadataFormatConverter.AiffToVorbis((AudioFileMetadataFormatAiff)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatFlac))
				{
					AudioFileMetadataFormatFlac s = (AudioFileMetadataFormatFlac)Source;
					afmf = new AudioFileMetadataFormatVorbis();
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v1))
				{
					afmf = AudioFileMetadataFormatConverter.Id3v1ToVorbis((AudioFileMetadataFormatId3v1)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v2))
				{
					afmf = AudioFileMetadataFormatConverter.Id3v2ToVorbis((AudioFileMetadataFormatId3v2)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatWave))
				{
					afmf = AudioFileMetadataFormatConverter.WaveToVorbis((AudioFileMetadataFormatWave)Source);
				}
			}
			else if (TargetType == typeof(AudioFileMetadataFormatWave))
			{
				if (Source.GetType() == typeof(AudioFileMetadataFormatAiff))
				{
					afmf = AudioFileMetadataFormatConverter.AiffToWave((AudioFileMetadataFormatAiff)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatFlac))
				{
					afmf = AudioFileMetadataFormatConverter.FlacToWave((AudioFileMetadataFormatFlac)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v1))
				{
					afmf = AudioFileMetadataFormatConverter.Id3v1ToWave((AudioFileMetadataFormatId3v1)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatId3v2))
				{
					afmf = AudioFileMetadataFormatConverter.Id3v2ToWave((AudioFileMetadataFormatId3v2)Source);
				}
				else if (Source.GetType() == typeof(AudioFileMetadataFormatVorbis))
				{
					afmf = AudioFileMetadataFormatConverter.VorbisToWave((AudioFileMetadataFormatVorbis)Source);
				}
			}
			return afmf;
		}

		/// <summary>
		/// Builds a new AudioFileMetadata for writing a file in TargetFormat from the metadata of
		/// the file described by Info. Only the blocks tied to Info.Format are read: Wave, Aiff,
		/// Id3v1/Id3v2 for Mp3, Vorbis for OggVorbis, and Flac plus Vorbis for Flac. Each is
		/// converted into the blocks the target container uses. When the needed source block is
		/// missing, or a format has no branch, the result is an empty AudioFileMetadata rather than
		/// null.
		/// </summary>
		public static AudioFileMetadata CreateConvertedMetadata(AudioFileInfo Info, AudioFormat TargetFormat)
		{
			AudioFileMetadata afm = new AudioFileMetadata();

			// A matching container needs no conversion: the source metadata is assigned into the
			// new object through op_Assign. This early return is also why no branch below handles
			// a target equal to its source format.
			if (Info.Format == TargetFormat)
			{
				afm.op_Assign(Info.Metadata);
				return afm;
			}

			if (Info.Format == AudioFormat.Wave)
			{
				// The cast expects the block registered under AudioFileMetadataFormatType.Wave to
				// be an AudioFileMetadataFormatWave, and a block of another type throws
				// InvalidCastException. A null result passes the cast and leaves afm empty.
				AudioFileMetadataFormatWave waveinfo = (AudioFileMetadataFormatWave)Info.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Wave);
				if (waveinfo != null)
				{
					if (TargetFormat == AudioFormat.Aiff)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.WaveToAiff(waveinfo));
					}
					else if (TargetFormat == AudioFormat.Mp3)
					{
						// Mp3 targets receive an Id3v1 and an Id3v2 block, in that order, matching
						// the pair CreateDefaultMetadata adds for Mp3.
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.WaveToId3v1(waveinfo));
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.WaveToId3v2(waveinfo));
					}
					else if (TargetFormat == AudioFormat.OggVorbis)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.WaveToVorbis(waveinfo));
					}
					else if (TargetFormat == AudioFormat.Flac)
					{
						// Flac targets receive a Flac block for the cue sheet plus a Vorbis block
						// for the text fields and user data, the same pair CreateDefaultMetadata
						// builds for Flac.
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.WaveToFlac(waveinfo));
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.WaveToVorbis(waveinfo));
					}
				}
			}
			else if (Info.Format == AudioFormat.Aiff)
			{
				AudioFileMetadataFormatAiff aiffinfo = (AudioFileMetadataFormatAiff)Info.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Aiff);
				if (aiffinfo != null)
				{
					if (TargetFormat == AudioFormat.Wave)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.AiffToWave(aiffinfo));
					}
					else if (TargetFormat == AudioFormat.Mp3)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.AiffToId3v1(aiffinfo));
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.AiffToId3v2(aiffinfo));
					}
					else if (TargetFormat == AudioFormat.OggVorbis)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.AiffToVorbis(aiffinfo));
					}
					else if (TargetFormat == AudioFormat.Flac)
					{
						// As with a Wave source, a Flac target gets a cue-sheet block made from
						// the Aiff markers plus a Vorbis block for text and user data.
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.AiffToFlac(aiffinfo));
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.AiffToVorbis(aiffinfo));
					}
				}
			}
			else if (Info.Format == AudioFormat.Mp3)
			{
				AudioFileMetadataFormatId3v1 id3v1info = (AudioFileMetadataFormatId3v1)Info.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v1);
				AudioFileMetadataFormatId3v2 id3v2info = (AudioFileMetadataFormatId3v2)Info.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Id3v2);
				// Both tags are fetched, but Id3v2 takes priority. Id3v1 is converted only when no
				// Id3v2 block exists, so an Mp3 holding both tags contributes nothing from its
				// Id3v1 block.
				if (id3v2info != null)
				{
					if (TargetFormat == AudioFormat.Wave)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.Id3v2ToWave(id3v2info));
					}
					else if (TargetFormat == AudioFormat.Aiff)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.Id3v2ToAiff(id3v2info));
					}
					else if (TargetFormat == AudioFormat.OggVorbis)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.Id3v2ToVorbis(id3v2info));
					}
					else if (TargetFormat == AudioFormat.Flac)
					{
						// The Flac block is added with no fields taken from the tag, keeping the
						// Flac-plus-Vorbis pair, and all text travels in the Vorbis block built
						// next.
						AudioFileMetadataFormatFlac afmfInput = new AudioFileMetadataFormatFlac();
						afm.AddMetadataFormat(afmfInput);
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.Id3v2ToVorbis(id3v2info));
					}
				}
				else if (id3v1info != null)
				{
					if (TargetFormat == AudioFormat.Wave)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.Id3v1ToWave(id3v1info));
					}
					else if (TargetFormat == AudioFormat.Aiff)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.Id3v1ToAiff(id3v1info));
					}
					else if (TargetFormat == AudioFormat.OggVorbis)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.Id3v1ToVorbis(id3v1info));
					}
					else if (TargetFormat == AudioFormat.Flac)
					{
						AudioFileMetadataFormatFlac afmfInput = new AudioFileMetadataFormatFlac();
						afm.AddMetadataFormat(afmfInput);
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.Id3v1ToVorbis(id3v1info));
					}
				}
			}
			else if (Info.Format == AudioFormat.OggVorbis)
			{
				// OggVorbis sources carry only a Vorbis block, which feeds each of the other four
				// targets.
				AudioFileMetadataFormatVorbis vorbisinfo = (AudioFileMetadataFormatVorbis)Info.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Vorbis);
				if (vorbisinfo != null)
				{
					if (TargetFormat == AudioFormat.Wave)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToWave(vorbisinfo));
					}
					else if (TargetFormat == AudioFormat.Aiff)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToAiff(vorbisinfo));
					}
					else if (TargetFormat == AudioFormat.Mp3)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToId3v1(vorbisinfo));
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToId3v2(vorbisinfo));
					}
					else if (TargetFormat == AudioFormat.Flac)
					{
						AudioFileMetadataFormatFlac afmfInput = new AudioFileMetadataFormatFlac();
						afm.AddMetadataFormat(afmfInput);
						// For a Flac target, a new Vorbis block is constructed from the source
						// block rather than run through a converter, next to a Flac block with no
						// fields set.
						afm.AddMetadataFormat(new AudioFileMetadataFormatVorbis(vorbisinfo));
					}
				}
			}
			else if (Info.Format == AudioFormat.Flac)
			{
				AudioFileMetadataFormatFlac flacinfo = (AudioFileMetadataFormatFlac)Info.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Flac);
				AudioFileMetadataFormatVorbis vorbisinfo = (AudioFileMetadataFormatVorbis)Info.Metadata.GetMetadataFormat(AudioFileMetadataFormatType.Vorbis);
				// A Flac file may hold a Flac block, a Vorbis block, both, or neither; the nested
				// cases below pick the converter from that combination, and with neither block
				// nothing is added.
				if (flacinfo != null)
				{
					if (vorbisinfo != null)
					{
						if (TargetFormat == AudioFormat.Wave)
						{
							// With both blocks present, the cue points come from the Flac cue
							// sheet and the text and user data from the Vorbis comments, merged in
							// one destination object.
							afm.AddMetadataFormat(AudioFileMetadataFormatConverter.FlacAndVorbisToWave(flacinfo, vorbisinfo));
						}
						else if (TargetFormat == AudioFormat.Aiff)
						{
							afm.AddMetadataFormat(AudioFileMetadataFormatConverter.FlacAndVorbisToAiff(flacinfo, vorbisinfo));
						}
						else if (TargetFormat == AudioFormat.Mp3)
						{
							// Mp3 targets are built from the Vorbis comments alone; the Flac cue
							// sheet is not read for them.
							afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToId3v1(vorbisinfo));
							afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToId3v2(vorbisinfo));
						}
						else if (TargetFormat == AudioFormat.OggVorbis)
						{
							afm.AddMetadataFormat(new AudioFileMetadataFormatVorbis(vorbisinfo));
						}
					}
					else
					{
						// Flac block only: Wave and Aiff still get markers from the cue sheet,
						// OggVorbis gets a Vorbis block with nothing set, and an Mp3 target leaves
						// afm empty.
						if (TargetFormat == AudioFormat.Wave)
						{
							afm.AddMetadataFormat(AudioFileMetadataFormatConverter.FlacToWave(flacinfo));
						}
						else if (TargetFormat == AudioFormat.Aiff)
						{
							afm.AddMetadataFormat(AudioFileMetadataFormatConverter.FlacToAiff(flacinfo));
						}
						else if (TargetFormat == AudioFormat.OggVorbis)
						{
							AudioFileMetadataFormatVorbis afmfVorbisInput = new AudioFileMetadataFormatVorbis();
							afm.AddMetadataFormat(afmfVorbisInput);
						}
					}
				}
				else if (vorbisinfo != null)
				{
					// Vorbis block only: handled the same way as an OggVorbis source.
					if (TargetFormat == AudioFormat.Wave)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToWave(vorbisinfo));
					}
					else if (TargetFormat == AudioFormat.Aiff)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToAiff(vorbisinfo));
					}
					else if (TargetFormat == AudioFormat.Mp3)
					{
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToId3v1(vorbisinfo));
						afm.AddMetadataFormat(AudioFileMetadataFormatConverter.VorbisToId3v2(vorbisinfo));
					}
					else if (TargetFormat == AudioFormat.OggVorbis)
					{
						afm.AddMetadataFormat(new AudioFileMetadataFormatVorbis(vorbisinfo));
					}
				}
			}
			return afm;
		}

		/// <summary>
		/// Returns new format blocks with no fields set, one per block the container uses. Wave and
		/// Aiff get their own block, OggVorbis a Vorbis block, Mp3 an Id3v1 and an Id3v2 block, and
		/// Flac a Flac plus a Vorbis block. Any other AudioFormat yields an AudioFileMetadata with
		/// no blocks.
		/// </summary>
		public static AudioFileMetadata CreateDefaultMetadata(AudioFormat TargetFormat)
		{
			AudioFileMetadata afm = new AudioFileMetadata();
			if (TargetFormat == AudioFormat.Wave)
			{
				afm.AddMetadataFormat(new AudioFileMetadataFormatWave());
			}
			else if (TargetFormat == AudioFormat.Aiff)
			{
				afm.AddMetadataFormat(new AudioFileMetadataFormatAiff());
			}
			else if (TargetFormat == AudioFormat.Mp3)
			{
				afm.AddMetadataFormat(new AudioFileMetadataFormatId3v1());
				afm.AddMetadataFormat(new AudioFileMetadataFormatId3v2());
			}
			else if (TargetFormat == AudioFormat.OggVorbis)
			{
				afm.AddMetadataFormat(new AudioFileMetadataFormatVorbis());
			}
			else if (TargetFormat == AudioFormat.Flac)
			{
				afm.AddMetadataFormat(new AudioFileMetadataFormatFlac());
				afm.AddMetadataFormat(new AudioFileMetadataFormatVorbis());
			}
			return afm;
		}

		/// <summary>
		/// Turns each Aiff marker, loop markers included, into a Flac cue-sheet track with one
		/// index numbered 1 at offset 0. The cue sheet and its track list are created when the
		/// first marker arrives, so a source without markers leaves CueSheet as the Flac
		/// constructor set it. Text chunks and user data are not transferred.
		/// </summary>
		private static AudioFileMetadataFormatFlac AiffToFlac(AudioFileMetadataFormatAiff Source)
		{
			AudioFileMetadataFormatFlac destination = new AudioFileMetadataFormatFlac();
			if (Source != null)
			{
				if (Source.AiffMarkers != null)
				{
					List<AudioFileMarker> aiff_markers = Source.AiffMarkers;
					for (int i = 0; i < aiff_markers.Count; i++)
					{
						if (destination.CueSheet == null)
						{
							destination.CueSheet = new CueSheet();
						}
						if (destination.CueSheet.Tracks == null)
						{
							destination.CueSheet.Tracks = new List<CueSheetTrack>();
						}
						CueSheetTrack track = new CueSheetTrack();
						// The offset is rounded down to a multiple of 588 by integer division. A
						// marker at sample 1000 gives 1000 / 588 = 1, then 1 * 588 = 588, and a
						// marker at 1175 also lands on 588.
						track.Offset = (ulong)((int)(aiff_markers[i].SampleOffset / 588) * 588);
						// Track numbers are the marker's 1-based position in the list. The byte
						// cast keeps only the low eight bits, so a 256th marker would get number
						// 0.
						track.Number = (byte)(i + 1);
						CueSheetTrackIndex index = new CueSheetTrackIndex();
						index.Offset = 0;
						index.Number = 1;
						track.Indices.Add(index);
						destination.CueSheet.Tracks.Add(track);
					}
				}
			}
			return destination;
		}

		/// <summary>
		/// Copies only Artist and Title, each cut to its first 30 characters; a 42-character title
		/// keeps characters 0 to 29. GetTextChunk must return a non-null string for both ids,
		/// because Length is read without a check.
		/// </summary>
		private static AudioFileMetadataFormatId3v1 AiffToId3v1(AudioFileMetadataFormatAiff Source)
		{
			AudioFileMetadataFormatId3v1 destination = new AudioFileMetadataFormatId3v1();
			if (Source != null)
			{
				destination.Artist = Source.GetTextChunk(1096111176);
				if (destination.Artist.Length > 30)
				{
					destination.Artist = destination.Artist.Substring(0, 30);
				}
				destination.Title = Source.GetTextChunk(1312902469);
				if (destination.Title.Length > 30)
				{
					destination.Title = destination.Title.Substring(0, 30);
				}
			}
			return destination;
		}

		private static AudioFileMetadataFormatId3v2 AiffToId3v2(AudioFileMetadataFormatAiff Source)
		{
			AudioFileMetadataFormatId3v2 destination = new AudioFileMetadataFormatId3v2();
			destination.MajorVersion = 4;
			destination.MinorVersion = 4;
			if (Source != null)
			{
				if (Source.TextChunks != null)
				{
					// Scanning the chunk list, rather than calling GetTextChunk, means that if the
					// same id occurs in several chunks, each one is passed to SetTextField in list
					// order.
					foreach (TextChunk text in Source.TextChunks)
					{
						if (text.Id == 677587232) // Copyright
						{
							destination.SetTextField(1413697360, text.Text);
						}
						else if (text.Id == 1096111176) // Artist
						{
							destination.SetTextField(1414546737, text.Text);
						}
						else if (text.Id == 1312902469) // Name
						{
							destination.SetTextField(1414091826, text.Text);
						}
					}
				}
				if (Source.UserDataChunks != null)
				{
					int i;
					// Linear search for the first chunk with id 1196774228. When none matches, i
					// ends equal to Count, which the test below treats as not found.
					for (i = 0; i < Source.UserDataChunks.Count; i++)
					{
						if (Source.UserDataChunks[i].Id == 1196774228)
						{
							break;
						}
					}
					// The bounds test must come first, so that the && short-circuit reads Data
					// only for a found chunk. An empty Data array counts as no chunk.
					if (i < Source.UserDataChunks.Count && Source.UserDataChunks[i].Data.Length != 0)
					{
						// The description string is the key that Id3v2ToAiff, Id3v2ToVorbis and
						// Id3v2ToWave search for, so it must match theirs exactly. The bytes go
						// into a new array rather than sharing the source's array.
						EncapsulatedObject eo = new EncapsulatedObject();
						eo.TextEncoding = TextEncoding.AsciiEncodedString;
						eo.MimeType = "application/octet-stream";
						eo.Filename = "";
						eo.Description = "Cylerel Data Object";
						eo.Data = new byte[Source.UserDataChunks[i].Data.Length];
						Source.UserDataChunks[i].Data.CopyTo(eo.Data, 0);
						if (destination.EncapsulatedObjects == null)
						{
							destination.EncapsulatedObjects = new List<EncapsulatedObject>();
						}
						destination.EncapsulatedObjects.Add(eo);
					}
				}
			}
			return destination;
		}

		/// <summary>
		/// Copies the four text chunks listed in the Aiff table into Vorbis comments of the paired
		/// names, without normalization, then stores the user-data chunk as a Base64 comment.
		/// </summary>
		private static AudioFileMetadataFormatVorbis AiffToVorbis(AudioFileMetadataFormatAiff Source)
		{
			AudioFileMetadataFormatVorbis destination = new AudioFileMetadataFormatVorbis();
			if (Source != null)
			{
				for (int i = 0; i < AiffTextChunkToVorbisComment_Aiff.Length; i++)
				{
					string s = Source.GetTextChunk(AiffTextChunkToVorbisComment_Aiff[i]);
					// An empty string counts as an absent chunk, so no empty comment is created.
					if (s != "")
					{
						destination.SetComment(AiffTextChunkToVorbisComment_Vorbis[i], s);
					}
				}
				if (Source.UserDataChunks != null)
				{
					int i;
					for (i = 0; i < Source.UserDataChunks.Count; i++)
					{
						if (Source.UserDataChunks[i].Id == 1196774228)
						{
							break;
						}
					}
					if (i < Source.UserDataChunks.Count && Source.UserDataChunks[i].Data.Length != 0)
					{
						// Vorbis comments hold only text, so the binary block is Base64-encoded.
						// The "Cylerel Data Object" readers decode it with
						// Convert.FromBase64String.
						string s = Convert.ToBase64String(Source.UserDataChunks[i].Data);
						destination.SetComment("Cylerel Data Object", s);
					}
				}

			}
			return destination;
		}

		/// <summary>
		/// Converts four kinds of Aiff data: text chunks to list-info values, non-loop markers to
		/// cue points, the sustain and release loops to sample loops in the first sampler chunk,
		/// and the user-data chunk to a Wave user-data chunk with the same id. The destination's
		/// CuePoints, SamplerChunks and UserDataChunks are used without null checks, so this relies
		/// on the Wave constructor creating them.
		/// </summary>
		private static AudioFileMetadataFormatWave AiffToWave(AudioFileMetadataFormatAiff Source)
		{
			AudioFileMetadataFormatWave destination = new AudioFileMetadataFormatWave();
			if (Source != null)
			{
				string s = Source.GetTextChunk(677587232);
				if (s != "")
				{
					destination.SetListInfoValue(1347371849, s);
				}
				s = Source.GetTextChunk(1312902469);
				if (s != "")
				{
					destination.SetListInfoValue(1296125513, s);
				}
				s = Source.GetTextChunk(1096111176);
				if (s != "")
				{
					destination.SetListInfoValue(1414676809, s);
				}
				s = Source.GetTextChunk(1095650895);
				if (s != "")
				{
					destination.SetListInfoValue(1414349641, s);
				}

				if (Source.AiffMarkers != null)
				{
					List<AudioFileMarker> aiff_markers = Source.AiffMarkers;
					for (int i = 0; i < aiff_markers.Count; i++)
					{
						// Markers that serve as the begin or end of either instrument loop are
						// skipped here; they reappear below as sample-loop bounds instead of cue
						// points.
						if (Source.Instrument != null)
						{
							if (Source.Instrument.SustainLoop != null)
							{
								if (Source.AiffMarkers[i].Id == Source.Instrument.SustainLoop.BeginLoopMarkerId)
								{
									continue;
								}
								if (Source.AiffMarkers[i].Id == Source.Instrument.SustainLoop.EndLoopMarkerId)
								{
									continue;
								}
							}
							if (Source.Instrument.ReleaseLoop != null)
							{
								if (Source.AiffMarkers[i].Id == Source.Instrument.ReleaseLoop.BeginLoopMarkerId)
								{
									continue;
								}
								if (Source.AiffMarkers[i].Id == Source.Instrument.ReleaseLoop.EndLoopMarkerId)
								{
									continue;
								}
							}
						}
						AudioFileMetadataFormatWave.CuePoint cp = new AudioFileMetadataFormatWave.CuePoint();
						// The cue id is the marker's index in the source list, not a running
						// count, so skipped loop markers leave gaps. With markers 0 and 3 plain
						// and 1 and 2 as loop bounds, the cue ids are 0 and 3.
						cp.Id = (uint)i;
						cp.Position = (uint)aiff_markers[i].SampleOffset;
						cp.Label = aiff_markers[i].Name;
						destination.CuePoints.Add(cp);
					}
				}

				// Loops are handled in a second pass over the markers because each loop needs the
				// offsets of both its markers, which can sit anywhere in the list.
				if (Source.AiffMarkers != null)
				{
					if (Source.Instrument != null)
					{
						if (Source.Instrument.SustainLoop != null)
						{
							// 0, 1, or 2 respectively:
							LoopMode loop_mode = LoopMode.Forward;
							UInt64 begin_loop = 0;
							UInt64 end_loop = 0;
							// PlayMode 1 maps to Forward and 2 to Alternating; any other value
							// keeps the Forward default set above.
							if (Source.Instrument.SustainLoop.PlayMode == 1)
							{
								loop_mode = LoopMode.Forward;
							}
							else if (Source.Instrument.SustainLoop.PlayMode == 2)
							{
								loop_mode = LoopMode.Alternating;
							}

							bool loop_begin_set = false;
							bool loop_end_set = false;

							// Loop for-each marker in Aiff markers:
							for (Int32 i = 0; i < Source.AiffMarkers.Count; i++)
							{
								// Begin and end are matched independently, so a single marker
								// satisfies both when the loop's two ids are equal. The scan stops
								// as soon as both offsets are known.
								if (Source.AiffMarkers[i].Id == (Source.Instrument.SustainLoop.BeginLoopMarkerId))
								{
									begin_loop = Source.AiffMarkers[i].SampleOffset;
									loop_begin_set = true;
								}
								if (Source.AiffMarkers[i].Id == (Source.Instrument.SustainLoop.EndLoopMarkerId))
								{
									end_loop = Source.AiffMarkers[i].SampleOffset;
									loop_end_set = true;
								}
								if (loop_begin_set && loop_end_set)
								{
									break;
								}
							}

							// A loop whose begin or end id matches no marker is dropped rather
							// than written with a zero bound.
							if (loop_begin_set && loop_end_set)
							{
								// Both loops share the first sampler chunk, created on demand,
								// with sustain added before release. WaveToAiff treats the first
								// loop it meets as sustain and the second as release, so this
								// order survives a round trip.
								if (destination.SamplerChunks.Count == 0)
								{
									destination.SamplerChunks.Add(new AudioFileMetadataFormatWave.SamplerChunk());
								}

								AudioFileMetadataFormatWave.SampleLoop sl = new AudioFileMetadataFormatWave.SampleLoop();
								// CuePointId is fixed at 0, and Start and End carry the marker
								// sample offsets directly rather than pointing at cue points.
								sl.CuePointId = 0;
								sl.Start = (UInt32)begin_loop;
								sl.End = (UInt32)end_loop;
								if (loop_mode == LoopMode.Forward)
								{
									sl.LoopType = SamplerLoopType.Forward;
								}
								else if (loop_mode == LoopMode.Alternating)
								{
									sl.LoopType = SamplerLoopType.Alternating;
								}

								destination.SamplerChunks[0].SampleLoops.Add(sl);
							}
						}

						// The release loop repeats the sustain-loop steps with ReleaseLoop's
						// marker ids and play mode, appending its sample loop after the sustain
						// one.
						if (Source.Instrument.ReleaseLoop != null)
						{
							// 0, 1, or 2 respectively:
							LoopMode loop_mode = LoopMode.Forward;
							UInt64 begin_loop = 0;
							UInt64 end_loop = 0;
							if (Source.Instrument.ReleaseLoop.PlayMode == 1)
							{
								loop_mode = LoopMode.Forward;
							}
							else if (Source.Instrument.ReleaseLoop.PlayMode == 2)
							{
								loop_mode = LoopMode.Alternating;
							}

							bool loop_begin_set = false;
							bool loop_end_set = false;

							// Loop for-each marker in Aiff markers:
							for (Int32 i = 0; i < Source.AiffMarkers.Count; i++)
							{
								if (Source.AiffMarkers[i].Id == (Source.Instrument.ReleaseLoop.BeginLoopMarkerId))
								{
									begin_loop = Source.AiffMarkers[i].SampleOffset;
									loop_begin_set = true;
								}
								if (Source.AiffMarkers[i].Id == (Source.Instrument.ReleaseLoop.EndLoopMarkerId))
								{
									end_loop = Source.AiffMarkers[i].SampleOffset;
									loop_end_set = true;
								}
								if (loop_begin_set && loop_end_set)
								{
									break;
								}
							}

							if (loop_begin_set && loop_end_set)
							{
								if (destination.SamplerChunks.Count == 0)
								{
									destination.SamplerChunks.Add(new AudioFileMetadataFormatWave.SamplerChunk());
								}

								AudioFileMetadataFormatWave.SampleLoop sl = new AudioFileMetadataFormatWave.SampleLoop();
								sl.CuePointId = 0;
								sl.Start = (UInt32)begin_loop;
								sl.End = (UInt32)end_loop;
								if (loop_mode == LoopMode.Forward)
								{
									sl.LoopType = SamplerLoopType.Forward;
								}
								else if (loop_mode == LoopMode.Alternating)
								{
									sl.LoopType = SamplerLoopType.Alternating;
								}

								destination.SamplerChunks[0].SampleLoops.Add(sl);
							}
						}
					}
				}

				if (Source.UserDataChunks != null)
				{
					int i;
					// Same first-match search as in AiffToId3v2: only the first chunk with id
					// 1196774228 and non-empty data is carried over, into a fresh byte array.
					for (i = 0; i < Source.UserDataChunks.Count; i++)
					{
						if (Source.UserDataChunks[i].Id == 1196774228)
						{
							break;
						}
					}
					if (i < Source.UserDataChunks.Count && Source.UserDataChunks[i].Data.Length != 0)
					{
						AudioFileMetadataFormatWave.UserDataChunk udc = new AudioFileMetadataFormatWave.UserDataChunk();
						udc.Id = 1196774228;
						udc.Data = new byte[Source.UserDataChunks[i].Data.Length];
						Source.UserDataChunks[i].Data.CopyTo(udc.Data, 0);
						destination.UserDataChunks.Add(udc);
					}
				}
			}
			return destination;
		}

		/// <summary>
		/// Creates one Aiff marker per cue-sheet track, using the track's list index as marker id,
		/// an empty name and the track offset as position; track numbers and indices are not read.
		/// AiffMarkers is created when the first track is added.
		/// </summary>
		private static AudioFileMetadataFormatAiff FlacToAiff(AudioFileMetadataFormatFlac Source)
		{
			AudioFileMetadataFormatAiff destination = new AudioFileMetadataFormatAiff();
			if (Source != null)
			{
				if (Source.CueSheet != null)
				{
					if (Source.CueSheet.Tracks != null)
					{
						for (int i = 0; i < Source.CueSheet.Tracks.Count; i++)
						{
							AudioFileMarker new_marker = new AudioFileMarker(i, "", Source.CueSheet.Tracks[i].Offset);
							if (destination.AiffMarkers == null)
							{
								destination.AiffMarkers = new List<AudioFileMarker>();
							}
							destination.AiffMarkers.Add(new_marker);
						}
					}
				}
			}
			return destination;
		}

		private static AudioFileMetadataFormatId3v1 FlacToId3v1(AudioFileMetadataFormatFlac Source)
		{
			AudioFileMetadataFormatId3v1 destination = new AudioFileMetadataFormatId3v1();
			return destination;
		}

		private static AudioFileMetadataFormatId3v2 FlacToId3v2(AudioFileMetadataFormatFlac Source)
		{
			AudioFileMetadataFormatId3v2 destination = new AudioFileMetadataFormatId3v2();
			destination.MajorVersion = 4;
			destination.MinorVersion = 4;
			return destination;
		}

		private static AudioFileMetadataFormatVorbis FlacToVorbis(AudioFileMetadataFormatFlac Source)
		{
			AudioFileMetadataFormatVorbis destination = new AudioFileMetadataFormatVorbis();
			return destination;
		}

		/// <summary>
		/// Mirrors FlacToAiff for Wave: each cue-sheet track becomes an unlabelled cue point whose
		/// id is the track's list index and whose position is the track offset cast to uint.
		/// </summary>
		private static AudioFileMetadataFormatWave FlacToWave(AudioFileMetadataFormatFlac Source)
		{
			AudioFileMetadataFormatWave destination = new AudioFileMetadataFormatWave();
			if (Source != null)
			{
				if (Source.CueSheet != null)
				{
					if (Source.CueSheet.Tracks != null)
					{
						for (int i = 0; i < Source.CueSheet.Tracks.Count; i++)
						{
							AudioFileMetadataFormatWave.CuePoint cp = new AudioFileMetadataFormatWave.CuePoint();
							cp.Id = (uint)i;
							cp.Position = (uint)Source.CueSheet.Tracks[i].Offset;
							destination.CuePoints.Add(cp);
						}
					}
				}
			}
			return destination;
		}

		/// <summary>
		/// Merges FlacToAiff's marker logic with VorbisToAiff's text and user-data logic in one
		/// destination. Either source may be null, in which case its half is skipped.
		/// </summary>
		private static AudioFileMetadataFormatAiff FlacAndVorbisToAiff(AudioFileMetadataFormatFlac FlacSource, AudioFileMetadataFormatVorbis VorbisSource)
		{
			AudioFileMetadataFormatAiff destination = new AudioFileMetadataFormatAiff();
			if (FlacSource != null)
			{
				if (FlacSource.CueSheet != null)
				{
					if (FlacSource.CueSheet.Tracks != null)
					{
						for (int i = 0; i < FlacSource.CueSheet.Tracks.Count; i++)
						{
							AudioFileMarker new_marker = new AudioFileMarker(i, "", FlacSource.CueSheet.Tracks[i].Offset);
							if (destination.AiffMarkers == null)
							{
								destination.AiffMarkers = new List<AudioFileMarker>();
							}
							destination.AiffMarkers.Add(new_marker);
						}
					}
				}
			}
			if (VorbisSource != null)
			{
				for (int i = 0; i < (AiffTextChunkToVorbisComment_Vorbis.Length); i++)
				{
					// Each comment is normalized with TextUtility.Normalize before the empty
					// check, so the check applies to the normalized text.
					string comment = TextUtility.Normalize(VorbisSource.GetComment(AiffTextChunkToVorbisComment_Vorbis[i]));
					if (comment != "")
					{
						destination.SetTextChunk(AiffTextChunkToVorbisComment_Aiff[i], comment);
					}
				}
				// GetComment must return non-null here, because Length is read directly. A
				// non-empty value that is not valid Base64 makes Convert.FromBase64String throw
				// FormatException, which propagates out of this method.
				string voc_eo = VorbisSource.GetComment("Cylerel Data Object");
				if (voc_eo.Length > 0)
				{
					UserDataChunk udc = new UserDataChunk();
					udc.Id = 1196774228;
					udc.Data = Convert.FromBase64String(voc_eo);
					if (destination.UserDataChunks == null)
					{
						destination.UserDataChunks = new List<UserDataChunk>();
					}
					destination.UserDataChunks.Add(udc);
				}
			}
			return destination;
		}

		/// <summary>
		/// Wave counterpart of FlacAndVorbisToAiff. Cue points come from the cue-sheet tracks,
		/// list-info values from the fifteen Vorbis names in the Wave table, and the Base64
		/// user-data comment is decoded back to bytes. Unlike VorbisToWave, the text does not pass
		/// through the ASCII re-encoding step.
		/// </summary>
		private static AudioFileMetadataFormatWave FlacAndVorbisToWave(AudioFileMetadataFormatFlac FlacSource, AudioFileMetadataFormatVorbis VorbisSource)
		{
			AudioFileMetadataFormatWave destination = new AudioFileMetadataFormatWave();
			if (FlacSource != null)
			{
				if (FlacSource.CueSheet != null)
				{
					if (FlacSource.CueSheet.Tracks != null)
					{
						for (int i = 0; i < FlacSource.CueSheet.Tracks.Count; i++)
						{
							AudioFileMetadataFormatWave.CuePoint cp = new AudioFileMetadataFormatWave.CuePoint();
							cp.Id = (uint)i;
							cp.Position = (uint)FlacSource.CueSheet.Tracks[i].Offset;
							destination.CuePoints.Add(cp);
						}
					}
				}
			}
			if (VorbisSource != null)
			{
				for (int i = 0; i < (WaveListInfoToVorbisComment_Vorbis.Length); i++)
				{
					string comment = TextUtility.Normalize(VorbisSource.GetComment(WaveListInfoToVorbisComment_Vorbis[i]));
					if (comment != "")
					{
						destination.SetListInfoValue(WaveListInfoToVorbisComment_Wave[i], comment);
					}
				}
				string voc_eo = VorbisSource.GetComment("Cylerel Data Object");
				if (voc_eo.Length > 0)
				{
					AudioFileMetadataFormatWave.UserDataChunk udc = new AudioFileMetadataFormatWave.UserDataChunk();
					udc.Id = 1196774228;
					udc.Data = Convert.FromBase64String(voc_eo);
					destination.UserDataChunks.Add(udc);
				}
			}
			return destination;
		}

		/// <summary>
		/// Only Artist and Title become Aiff text chunks; Album, Year and Comment are not carried
		/// over, and empty fields are skipped.
		/// </summary>
		private static AudioFileMetadataFormatAiff Id3v1ToAiff(AudioFileMetadataFormatId3v1 Source)
		{
			AudioFileMetadataFormatAiff destination = new AudioFileMetadataFormatAiff();
			if (Source != null)
			{
				if (Source.Artist != "")
				{
					destination.SetTextChunk(1096111176, Source.Artist);
				}
				if (Source.Title != "")
				{
					destination.SetTextChunk(1312902469, Source.Title);
				}
			}
			return destination;
		}

		private static AudioFileMetadataFormatFlac Id3v1ToFlac(AudioFileMetadataFormatId3v1 Source)
		{
			AudioFileMetadataFormatFlac destination = new AudioFileMetadataFormatFlac();
			return destination;
		}

		/// <summary>
		/// Copies Artist, Title and Album into Id3v2 text fields and the Id3v1 comment into a
		/// single comment frame; Year is not transferred.
		/// </summary>
		private static AudioFileMetadataFormatId3v2 Id3v1ToId3v2(AudioFileMetadataFormatId3v1 Source)
		{
			AudioFileMetadataFormatId3v2 destination = new AudioFileMetadataFormatId3v2();
			destination.MajorVersion = 4;
			destination.MinorVersion = 4;
			if (Source != null)
			{
				if (Source.Artist != "")
				{
					destination.SetTextField(1414546737, Source.Artist);
				}
				if (Source.Title != "")
				{
					destination.SetTextField(1414091826, Source.Title);
				}
				if (Source.Album != "")
				{
					destination.SetTextField(1413565506, Source.Album);
				}
				if (Source.Comment != "")
				{
					// The comment frame uses UTF-8, language code 0x656E67 and an empty
					// descriptor. The list is created only when a comment exists, so a tag without
					// a comment leaves CommentId3v2s as constructed.
					CommentId3v2 cmt = new CommentId3v2();
					cmt.TextEncoding = TextEncoding.Utf8EncodedString;
					cmt.Language = 0x656E67;
					cmt.Descriptor = "";
					cmt.Text = Source.Comment;
					if (destination.CommentId3v2s == null)
					{
						destination.CommentId3v2s = new List<CommentId3v2>();
					}
					destination.CommentId3v2s.Add(cmt);
				}
			}
			return destination;
		}

		/// <summary>
		/// Maps Artist, Title, Album, Year and Comment to ARTIST, TITLE, ALBUM, DATE and COMMENT,
		/// skipping empty fields; VorbisToId3v1 reads the same five names back.
		/// </summary>
		private static AudioFileMetadataFormatVorbis Id3v1ToVorbis(AudioFileMetadataFormatId3v1 Source)
		{
			AudioFileMetadataFormatVorbis destination = new AudioFileMetadataFormatVorbis();
			if (Source != null)
			{
				if (Source.Artist != "")
				{
					destination.SetComment("ARTIST", Source.Artist);
				}
				if (Source.Title != "")
				{
					destination.SetComment("TITLE", Source.Title);
				}
				if (Source.Album != "")
				{
					destination.SetComment("ALBUM", Source.Album);
				}
				if (Source.Year != "")
				{
					destination.SetComment("DATE", Source.Year);
				}
				if (Source.Comment != "")
				{
					destination.SetComment("COMMENT", Source.Comment);
				}
			}
			return destination;
		}

		/// <summary>
		/// Sends Artist, Title, Year and Comment to the list-info ids WaveToId3v1 reads, so these
		/// four survive a round trip within Id3v1's length limits; Album has no Wave id here.
		/// </summary>
		private static AudioFileMetadataFormatWave Id3v1ToWave(AudioFileMetadataFormatId3v1 Source)
		{
			AudioFileMetadataFormatWave destination = new AudioFileMetadataFormatWave();
			if (Source != null)
			{
				if (Source.Artist != "")
				{
					destination.SetListInfoValue(1414676809, Source.Artist);
				}
				if (Source.Title != "")
				{
					destination.SetListInfoValue(1296125513, Source.Title);
				}
				if (Source.Year != "")
				{
					destination.SetListInfoValue(1146241865, Source.Year);
				}
				if (Source.Comment != "")
				{
					destination.SetListInfoValue(1414349641, Source.Comment);
				}
			}
			return destination;
		}

		private static AudioFileMetadataFormatAiff Id3v2ToAiff(AudioFileMetadataFormatId3v2 Source)
		{
			AudioFileMetadataFormatAiff destination = new AudioFileMetadataFormatAiff();
			if (Source != null)
			{
				// te is passed by ref to each GetTextField call, so any encoding a call writes
				// back becomes the input of the next call; the value is not used afterwards.
				TextEncoding te = TextEncoding.UnicodeEncodedString;
				string s = TextUtility.Normalize(Source.GetTextField(1413697360, ref te));
				if (s != "")
				{
					destination.SetTextChunk(677587232, s);
				}
				s = TextUtility.Normalize(Source.GetTextField(1414546737, ref te));
				if (s != "")
				{
					destination.SetTextChunk(1096111176, s);
				}
				s = TextUtility.Normalize(Source.GetTextField(1414091826, ref te));
				if (s != "")
				{
					destination.SetTextChunk(1312902469, s);
				}
				if (Source.EncapsulatedObjects != null)
				{
					for (int i = 0; i < Source.EncapsulatedObjects.Count; i++)
					{
						// The loop stops at the first object with the matching description even
						// when its data is empty, so a later object with data is ignored.
						if (Source.EncapsulatedObjects[i].Description == "Cylerel Data Object")
						{
							if (Source.EncapsulatedObjects[i].Data.Length != 0)
							{
								UserDataChunk udc = new UserDataChunk();
								udc.Id = 1196774228;
								udc.Data = new byte[Source.EncapsulatedObjects[i].Data.Length];
								Source.EncapsulatedObjects[i].Data.CopyTo(udc.Data, 0);
								if (destination.UserDataChunks == null)
								{
									destination.UserDataChunks = new List<UserDataChunk>();
								}
								destination.UserDataChunks.Add(udc);
							}
							break;
						}
					}
				}
			}
			return destination;
		}

		private static AudioFileMetadataFormatFlac Id3v2ToFlac(AudioFileMetadataFormatId3v2 Source)
		{
			AudioFileMetadataFormatFlac destination = new AudioFileMetadataFormatFlac();
			return destination;
		}

		/// <summary>
		/// Fills the five Id3v1 fields from Id3v2, normalizing the four text fields. Artist, Title,
		/// Album and Comment are cut to 30 characters and Year to 4, so a ten-character year field
		/// keeps only its first four.
		/// </summary>
		private static AudioFileMetadataFormatId3v1 Id3v2ToId3v1(AudioFileMetadataFormatId3v2 Source)
		{
			AudioFileMetadataFormatId3v1 destination = new AudioFileMetadataFormatId3v1();
			if (Source != null)
			{
				TextEncoding te = TextEncoding.UnicodeEncodedString;
				destination.Artist = TextUtility.Normalize(Source.GetTextField(1414546737, ref te));
				if (destination.Artist.Length > 30)
				{
					destination.Artist = destination.Artist.Substring(0, 30);
				}
				destination.Title = TextUtility.Normalize(Source.GetTextField(1414091826, ref te));
				if (destination.Title.Length > 30)
				{
					destination.Title = destination.Title.Substring(0, 30);
				}
				destination.Album = TextUtility.Normalize(Source.GetTextField(1413565506, ref te));
				if (destination.Album.Length > 30)
				{
					destination.Album = destination.Album.Substring(0, 30);
				}
				destination.Year = TextUtility.Normalize(Source.GetTextField(1413762898, ref te));
				if (destination.Year.Length > 4)
				{
					destination.Year = destination.Year.Substring(0, 4);
				}
				// Only the first comment frame's Text is used, without normalization; nothing is
				// set when the list is null or empty, and Text must be non-null since its Length
				// is read.
				if (Source.CommentId3v2s != null && Source.CommentId3v2s.Count > 0)
				{
					destination.Comment = Source.CommentId3v2s[0].Text;
					if (destination.Comment.Length > 30)
					{
						destination.Comment = destination.Comment.Substring(0, 30);
					}
				}
			}
			return destination;
		}

		/// <summary>
		/// Unlike most converters here, this returns null for a null source instead of an empty
		/// object. CreateConvertedMetadata calls it only after the block lookup succeeded, and
		/// ConvertTo would already have thrown at Source.GetType(). Text fields are copied through
		/// the Id3v2 table without normalization, and the data object is Base64-encoded.
		/// </summary>
		private static AudioFileMetadataFormatVorbis Id3v2ToVorbis(AudioFileMetadataFormatId3v2 Source)
		{
			if (Source == null)
			{
				return null;
			}
			AudioFileMetadataFormatVorbis destination = new AudioFileMetadataFormatVorbis();
			// te starts at the enum's default value and is shared by ref across all GetTextField
			// calls in the loop.
			TextEncoding te = default(TextEncoding);
			for (int i = 0; i < Id3v2TextToVorbisComment_Id3v2.Length; i++)
			{
				string s = Source.GetTextField(Id3v2TextToVorbisComment_Id3v2[i], ref te);
				if (s != "")
				{
					destination.SetComment(Id3v2TextToVorbisComment_Vorbis[i], s);
				}
			}
			if (Source.EncapsulatedObjects != null)
			{
				for (int i = 0; i < Source.EncapsulatedObjects.Count; i++)
				{
					if (Source.EncapsulatedObjects[i].Description == "Cylerel Data Object")
					{
						if (Source.EncapsulatedObjects[i].Data.Length != 0)
						{
							string s = Convert.ToBase64String(Source.EncapsulatedObjects[i].Data);
							destination.SetComment("Cylerel Data Object", s);
						}
						break;
					}
				}
			}
			return destination;
		}

		/// <summary>
		/// Walks the Wave/Id3v2 table from the Id3v2 side: each of the ten Id3v2 ids is read and
		/// normalized, and a non-empty result is written to the Wave id at the same index. The
		/// first "Cylerel Data Object" encapsulated object then becomes a user-data chunk, as in
		/// Id3v2ToAiff.
		/// </summary>
		private static AudioFileMetadataFormatWave Id3v2ToWave(AudioFileMetadataFormatId3v2 Source)
		{
			AudioFileMetadataFormatWave destination = new AudioFileMetadataFormatWave();
			if (Source != null)
			{
				TextEncoding te = TextEncoding.UnicodeEncodedString;

				for (int i = 0; i < WaveListInfoToId3v2Text_Id3v2.Length; i++)
				{
					string s = TextUtility.Normalize(Source.GetTextField(WaveListInfoToId3v2Text_Id3v2[i], ref te));
					if (s != "")
					{
						destination.SetListInfoValue(WaveListInfoToId3v2Text_Wave[i], s);
					}
				}
				if (Source.EncapsulatedObjects != null)
				{
					for (int i = 0; i < Source.EncapsulatedObjects.Count; i++)
					{
						if (Source.EncapsulatedObjects[i].Description == "Cylerel Data Object")
						{
							if (Source.EncapsulatedObjects[i].Data.Length != 0)
							{
								AudioFileMetadataFormatWave.UserDataChunk udc = new AudioFileMetadataFormatWave.UserDataChunk();
								udc.Id = 1196774228;
								udc.Data = new byte[Source.EncapsulatedObjects[i].Data.Length];
								Source.EncapsulatedObjects[i].Data.CopyTo(udc.Data, 0);
								destination.UserDataChunks.Add(udc);
							}
							break;
						}
					}
				}
			}
			return destination;
		}

		/// <summary>
		/// Reverse of AiffToVorbis. Each comment name in the Aiff table is read, normalized and,
		/// when non-empty, written to its paired text-chunk id. A non-empty "Cylerel Data Object"
		/// comment is Base64-decoded into a user-data chunk with id 1196774228.
		/// </summary>
		private static AudioFileMetadataFormatAiff VorbisToAiff(AudioFileMetadataFormatVorbis Source)
		{
			AudioFileMetadataFormatAiff destination = new AudioFileMetadataFormatAiff();
			if (Source != null)
			{
				for (int i = 0; i < AiffTextChunkToVorbisComment_Vorbis.Length; i++)
				{
					string s = TextUtility.Normalize(Source.GetComment(AiffTextChunkToVorbisComment_Vorbis[i]));
					if (s != "")
					{
						destination.SetTextChunk(AiffTextChunkToVorbisComment_Aiff[i], s);
					}
				}
				string voc_eo = Source.GetComment("Cylerel Data Object");
				if (voc_eo.Length > 0)
				{
					UserDataChunk udc = new UserDataChunk();
					udc.Id = 1196774228;
					udc.Data = Convert.FromBase64String(voc_eo);
					if (destination.UserDataChunks == null)
					{
						destination.UserDataChunks = new List<UserDataChunk>();
					}
					destination.UserDataChunks.Add(udc);
				}
			}
			return destination;
		}

		private static AudioFileMetadataFormatFlac VorbisToFlac(AudioFileMetadataFormatVorbis Source)
		{
			AudioFileMetadataFormatFlac destination = new AudioFileMetadataFormatFlac();
			return destination;
		}

		/// <summary>
		/// Reads the five Vorbis comments without normalization and cuts them to Id3v1 sizes: 30
		/// characters for Artist, Title, Album and Comment, and 4 for Year. Each GetComment result
		/// is used through Length, so a missing name must come back as an empty string, not null.
		/// </summary>
		private static AudioFileMetadataFormatId3v1 VorbisToId3v1(AudioFileMetadataFormatVorbis Source)
		{
			AudioFileMetadataFormatId3v1 destination = new AudioFileMetadataFormatId3v1();
			if (Source != null)
			{
				destination.Artist = Source.GetComment("ARTIST");
				if (destination.Artist.Length > 30)
				{
					destination.Artist = destination.Artist.Substring(0, 30);
				}
				destination.Title = Source.GetComment("TITLE");
				if (destination.Title.Length > 30)
				{
					destination.Title = destination.Title.Substring(0, 30);
				}
				destination.Album = Source.GetComment("ALBUM");
				if (destination.Album.Length > 30)
				{
					destination.Album = destination.Album.Substring(0, 30);
				}
				// DATE keeps only its first four characters, so a ten-character value is cut to
				// four.
				destination.Year = Source.GetComment("DATE");
				if (destination.Year.Length > 4)
				{
					destination.Year = destination.Year.Substring(0, 4);
				}
				destination.Comment = Source.GetComment("COMMENT");
				if (destination.Comment.Length > 30)
				{
					destination.Comment = destination.Comment.Substring(0, 30);
				}
			}
			return destination;
		}

		/// <summary>
		/// Returns null for a null source, like Id3v2ToVorbis. Otherwise it sets the version fields
		/// to 4 and 4 and copies each non-empty comment named in the Id3v2 table into its paired
		/// text field. A "Cylerel Data Object" comment is decoded into an encapsulated object
		/// shaped like the one AiffToId3v2 builds, so the Id3v2 readers find it by its description.
		/// </summary>
		private static AudioFileMetadataFormatId3v2 VorbisToId3v2(AudioFileMetadataFormatVorbis Source)
		{
			if (Source == null)
			{
				return null;
			}
			AudioFileMetadataFormatId3v2 destination = new AudioFileMetadataFormatId3v2();
			destination.MajorVersion = 4;
			destination.MinorVersion = 4;
			for (int i = 0; i < Id3v2TextToVorbisComment_Vorbis.Length; i++)
			{
				string s = Source.GetComment(Id3v2TextToVorbisComment_Vorbis[i]);
				if (s != "")
				{
					destination.SetTextField(Id3v2TextToVorbisComment_Id3v2[i], s);
				}
			}
			string voc_eo = Source.GetComment("Cylerel Data Object");
			if (voc_eo.Length > 0)
			{
				EncapsulatedObject eo = new EncapsulatedObject();
				eo.TextEncoding = TextEncoding.AsciiEncodedString;
				eo.MimeType = "application/octet-stream";
				eo.Filename = "";
				eo.Description = "Cylerel Data Object";
				eo.Data = Convert.FromBase64String(voc_eo);
				if (destination.EncapsulatedObjects == null)
				{
					destination.EncapsulatedObjects = new List<EncapsulatedObject>();
				}
				destination.EncapsulatedObjects.Add(eo);
			}

			return destination;
		}

		/// <summary>
		/// Reads each comment named in the Wave table, normalizes it and reduces it to ASCII before
		/// storing it under the paired list-info id. The data-object comment is decoded from Base64
		/// into a user-data chunk.
		/// </summary>
		private static AudioFileMetadataFormatWave VorbisToWave(AudioFileMetadataFormatVorbis Source)
		{
			AudioFileMetadataFormatWave destination = new AudioFileMetadataFormatWave();
			if (Source != null)
			{
				for (int i = 0; i < WaveListInfoToVorbisComment_Vorbis.Length; i++)
				{
					string s = TextUtility.Normalize(Source.GetComment(WaveListInfoToVorbisComment_Vorbis[i]));
					UTF8Encoding utf8Encoding = new UTF8Encoding();
					ASCIIEncoding asciiEncoding = new ASCIIEncoding();
					// Encoding to UTF-8 bytes and decoding with ASCIIEncoding.GetString replaces
					// each byte above 0x7F with '?'. Each non-ASCII character therefore becomes
					// one '?' per UTF-8 byte: "é" (two bytes) turns into "??", and "Café" into
					// "Caf??". Plain ASCII text passes unchanged.
					byte[] bytes = utf8Encoding.GetBytes(s);
					s = asciiEncoding.GetString(bytes);
					// The empty check runs after re-encoding, but that step cannot empty a string,
					// since each byte decodes to exactly one character.
					if (s != "")
					{
						destination.SetListInfoValue(WaveListInfoToVorbisComment_Wave[i], s);
					}
				}
				string voc_eo = Source.GetComment("Cylerel Data Object");
				if (voc_eo.Length > 0)
				{
					AudioFileMetadataFormatWave.UserDataChunk udc = new AudioFileMetadataFormatWave.UserDataChunk();
					udc.Id = 1196774228;
					udc.Data = Convert.FromBase64String(voc_eo);
					destination.UserDataChunks.Add(udc);
				}
			}
			return destination;
		}

		/// <summary>
		/// Converts four kinds of Wave data: list-info text to Aiff text chunks, unlabelled cue
		/// points to markers, up to two sampler loops to the instrument's sustain and release loops
		/// with their own marker pairs, and the user-data chunk with id 1196774228 to an Aiff
		/// user-data chunk. The source's CuePoints, SamplerChunks and UserDataChunks are read
		/// without null checks.
		/// </summary>
		private static AudioFileMetadataFormatAiff WaveToAiff(AudioFileMetadataFormatWave Source)
		{
			AudioFileMetadataFormatAiff destination = new AudioFileMetadataFormatAiff();
			if (Source != null)
			{
				string s = Source.GetListInfoValue(1347371849);
				if (s != "")
				{
					destination.SetTextChunk(677587232, s);
				}
				s = Source.GetListInfoValue(1414676809);
				if (s != "")
				{
					destination.SetTextChunk(1096111176, s);
				}
				s = Source.GetListInfoValue(1296125513);
				if (s != "")
				{
					destination.SetTextChunk(1312902469, s);
				}
				s = Source.GetListInfoValue(1414676809);
				if (s != "")
				{
					destination.SetTextChunk(1096111176, s);
				}
				s = Source.GetListInfoValue(1414349641);
				if (s != "")
				{
					destination.SetTextChunk(1095650895, s);
				}

				for (int i = 0; i < Source.CuePoints.Count; i++)
				{
					// Cue points with a set labelled text chunk are left out. The rest become
					// markers whose ids run 0, 1, 2 in the order added, independent of the cue
					// point's own id.
					if (!Source.CuePoints[i].LabelledTextChunk.IsSet)
					{
						if (destination.AiffMarkers == null)
						{
							destination.AiffMarkers = new List<AudioFileMarker>();
						}
						// The marker id is the list count before the add, which keeps ids dense
						// and lets the loop markers below continue the same sequence.
						AudioFileMarker new_marker = new AudioFileMarker(destination.AiffMarkers.Count, Source.CuePoints[i].Label, (ulong)Source.CuePoints[i].SampleOffset);
						destination.AiffMarkers.Add(new_marker);
					}
				}

				// At most two sample loops are used, taken across all sampler chunks in order: the
				// first becomes the sustain loop and the second the release loop.
				bool sustain_loop_set = false;
				bool release_loop_set = false;
				for (int i = 0; i < Source.SamplerChunks.Count; i++)
				{
					for (int j = 0; j < Source.SamplerChunks[i].SampleLoops.Count; j++)
					{
						AudioFileMetadataFormatWave.SampleLoop sl = Source.SamplerChunks[i].SampleLoops[j];
						string label = "";
						// Both loop markers are named after the cue point whose id equals the
						// loop's CuePointId; when no cue point matches, they get an empty name.
						for (int k = 0; k < Source.CuePoints.Count; k++)
						{
							if (Source.CuePoints[k].Id == sl.CuePointId)
							{
								label = Source.CuePoints[k].Label;
								break;
							}
						}
						if (destination.AiffMarkers == null)
						{
							destination.AiffMarkers = new List<AudioFileMarker>();
						}
						// Begin and end markers take the next two ids. After three plain markers
						// with ids 0 to 2, the first loop gets 3 and 4 and the second gets 5 and
						// 6.
						int begin_marker_id = destination.AiffMarkers.Count;
						int end_marker_id = destination.AiffMarkers.Count + 1;
						AudioFileMarker begin_marker = new AudioFileMarker(begin_marker_id, label, (ulong)sl.Start);
						AudioFileMarker end_marker = new AudioFileMarker(end_marker_id, label, (ulong)sl.End);
						destination.AiffMarkers.Add(begin_marker);
						destination.AiffMarkers.Add(end_marker);
						if (destination.Instrument == null)
						{
							destination.Instrument = new Instrument();
						}
						if (!sustain_loop_set)
						{
							destination.Instrument.SustainLoop.BeginLoopMarkerId = (ushort)begin_marker_id;
							destination.Instrument.SustainLoop.EndLoopMarkerId = (ushort)end_marker_id;
							// Forward loops get play mode 1 and every other loop type gets 2, the
							// values AiffToWave maps back to Forward and Alternating.
							destination.Instrument.SustainLoop.PlayMode = (short)(sl.LoopType == SamplerLoopType.Forward ? 1 : 2);
							sustain_loop_set = true;
						}
						else if (!release_loop_set)
						{
							destination.Instrument.ReleaseLoop.BeginLoopMarkerId = (ushort)begin_marker_id;
							destination.Instrument.ReleaseLoop.EndLoopMarkerId = (ushort)end_marker_id;
							destination.Instrument.ReleaseLoop.PlayMode = (short)(sl.LoopType == SamplerLoopType.Forward ? 1 : 2);
							release_loop_set = true;
							// Breaking here ends the inner loop once the release loop is set, and
							// the check below then ends the outer loop, so a third sample loop is
							// never reached and adds no markers.
							break;
						}
					}
					if (sustain_loop_set && release_loop_set)
					{
						break;
					}
				}

				int index;
				// First-match search for id 1196774228, as in the Aiff converters; index equal to
				// Count means none was found.
				for (index = 0; index < Source.UserDataChunks.Count; index++)
				{
					if (Source.UserDataChunks[index].Id == 1196774228)
					{
						break;
					}
				}
				if (index < Source.UserDataChunks.Count && Source.UserDataChunks[index].Data.Length != 0)
				{
					UserDataChunk udc = new UserDataChunk();
					udc.Id = 1196774228;
					udc.Data = new byte[Source.UserDataChunks[index].Data.Length];
					Source.UserDataChunks[index].Data.CopyTo(udc.Data, 0);
					if (destination.UserDataChunks == null)
					{
						destination.UserDataChunks = new List<UserDataChunk>();
					}
					destination.UserDataChunks.Add(udc);
				}
			}
			return destination;
		}

		/// <summary>
		/// Turns each unlabelled cue point into a Flac cue-sheet track with one index numbered 1 at
		/// offset 0. The position is rounded down to a multiple of 588, as in AiffToFlac: 1200 /
		/// 588 = 2, giving 1176.
		/// </summary>
		private static AudioFileMetadataFormatFlac WaveToFlac(AudioFileMetadataFormatWave Source)
		{
			AudioFileMetadataFormatFlac destination = new AudioFileMetadataFormatFlac();
			if (Source != null)
			{
				for (int i = 0; i < Source.CuePoints.Count; i++)
				{
					if (!Source.CuePoints[i].LabelledTextChunk.IsSet)
					{
						if (destination.CueSheet == null)
						{
							destination.CueSheet = new CueSheet();
						}
						CueSheetTrack track = new CueSheetTrack();
						track.Offset = Source.CuePoints[i].Position / 588 * 588;
						// Track numbers come from the cue point's index in the source list, so
						// skipped labelled cue points leave gaps: with the second of three cue
						// points labelled, the tracks are numbered 1 and 3.
						track.Number = (byte)(i + 1);
						CueSheetTrackIndex index = new CueSheetTrackIndex();
						index.Offset = 0;
						index.Number = 1;
						track.Indices.Add(index);
						// Tracks is added to directly after a fresh CueSheet is created, so this
						// relies on the CueSheet constructor creating the list.
						destination.CueSheet.Tracks.Add(track);
					}
				}
			}
			return destination;
		}

		/// <summary>
		/// Reads the artist, title, year and comment list-info values and cuts them to the Id3v1
		/// limits of 30, 30, 4 and 30 characters. GetListInfoValue must return non-null strings,
		/// because Length is read directly.
		/// </summary>
		private static AudioFileMetadataFormatId3v1 WaveToId3v1(AudioFileMetadataFormatWave Source)
		{
			AudioFileMetadataFormatId3v1 destination = new AudioFileMetadataFormatId3v1();
			if (Source != null)
			{
				destination.Artist = Source.GetListInfoValue(1414676809);
				if (destination.Artist.Length > 30)
				{
					destination.Artist = destination.Artist.Substring(0, 30);
				}
				destination.Title = Source.GetListInfoValue(1296125513);
				if (destination.Title.Length > 30)
				{
					destination.Title = destination.Title.Substring(0, 30);
				}
				destination.Year = Source.GetListInfoValue(1146241865);
				if (destination.Year.Length > 4)
				{
					destination.Year = destination.Year.Substring(0, 4);
				}
				destination.Comment = Source.GetListInfoValue(1414349641);
				if (destination.Comment.Length > 30)
				{
					destination.Comment = destination.Comment.Substring(0, 30);
				}
			}
			return destination;
		}

		/// <summary>
		/// Builds an Id3v2 tag with version fields 4 and 0 and copies each non-empty list-info
		/// value through the Wave/Id3v2 table. The first non-empty user-data chunk with id
		/// 1196774228 is then wrapped, as a fresh byte copy, in a "Cylerel Data Object"
		/// encapsulated object.
		/// </summary>
		private static AudioFileMetadataFormatId3v2 WaveToId3v2(AudioFileMetadataFormatWave Source)
		{
			AudioFileMetadataFormatId3v2 destination = new AudioFileMetadataFormatId3v2();
			destination.MajorVersion = 4;
			destination.MinorVersion = 0;
			if (Source != null)
			{
				for (int i = 0; i < WaveListInfoToId3v2Text_Wave.Length; i++)
				{
					string s = Source.GetListInfoValue(WaveListInfoToId3v2Text_Wave[i]);
					if (s != "")
					{
						destination.SetTextField(WaveListInfoToId3v2Text_Id3v2[i], s);
					}
				}
				int index;
				for (index = 0; index < Source.UserDataChunks.Count; index++)
				{
					if (Source.UserDataChunks[index].Id == 1196774228)
					{
						break;
					}
				}
				if (index < Source.UserDataChunks.Count && Source.UserDataChunks[index].Data.Length != 0)
				{
					EncapsulatedObject eo = new EncapsulatedObject();
					eo.TextEncoding = TextEncoding.AsciiEncodedString;
					eo.MimeType = "application/octet-stream";
					eo.Filename = "";
					eo.Description = "Cylerel Data Object";
					eo.Data = new byte[Source.UserDataChunks[index].Data.Length];
					Source.UserDataChunks[index].Data.CopyTo(eo.Data, 0);
					if (destination.EncapsulatedObjects == null)
					{
						destination.EncapsulatedObjects = new List<EncapsulatedObject>();
					}
					destination.EncapsulatedObjects.Add(eo);
				}
			}
			return destination;
		}

		/// <summary>
		/// Copies each non-empty list-info value named in the Wave/Vorbis table into its paired
		/// comment, without normalization. The first non-empty user-data chunk with id 1196774228
		/// is stored as a Base64 "Cylerel Data Object" comment, which VorbisToWave, VorbisToAiff
		/// and VorbisToId3v2 decode again.
		/// </summary>
		private static AudioFileMetadataFormatVorbis WaveToVorbis(AudioFileMetadataFormatWave Source)
		{
			AudioFileMetadataFormatVorbis destination = new AudioFileMetadataFormatVorbis();
			if (Source != null)
			{
				for (int i = 0; i < WaveListInfoToVorbisComment_Wave.Length; i++)
				{
					string s = Source.GetListInfoValue(WaveListInfoToVorbisComment_Wave[i]);
					if (s != "")
					{
						destination.SetComment(WaveListInfoToVorbisComment_Vorbis[i], s);
					}
				}
				int index;
				for (index = 0; index < Source.UserDataChunks.Count; index++)
				{
					if (Source.UserDataChunks[index].Id == 1196774228)
					{
						break;
					}
				}
				if (index < Source.UserDataChunks.Count && Source.UserDataChunks[index].Data.Length != 0)
				{
					string data = Convert.ToBase64String(Source.UserDataChunks[index].Data);
					destination.SetComment("Cylerel Data Object", data);
				}
			}
			return destination;
		}
	}
}
