/*
 * Classifies paths as directory, MP3, WMA, WPL playlist or other, and reads tag metadata into
 * MediaFile objects. LoadPlayList parses a WPL XML file and resolves each media src against the
 * playlist's own path. It sends existing MP3 and WMA files to DetectMP3File or DetectWMAFile and
 * skips any other type. DetectMP3File walks ID3v2 frames for the title, artist and embedded
 * picture. DetectWMAFile walks ASF header objects for the content-description title and author,
 * then takes artwork from the largest image file in the same folder. Each of these three opens a
 * logger scope with PrintPush and closes it with PrintPop on its normal return path.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Media.Imaging;
using RalleTo.MediaPlayer.MediaPlayer;
using RalleTo.Controllers;
using clUtils.log;
using clUtils.util;
using clUtils.xml;

namespace RalleTo.MediaPlayer.Utils
{
    /// <summary>
    /// Result of ChecKFileType; OTHER covers both unrecognised extensions and paths that exist as
    /// neither file nor directory.
    /// </summary>
    public enum MediaFileTypeEnum
    {
        PLAYLIST,
        MP3,
        WMA,
        DIRECTORY,
        OTHER,
    }

    /// <summary>
    /// Stateless helpers; the only fields are static readonly constants at the end of the class.
    /// </summary>
    public static class MediaPlayerUtils
    {
        /// <summary>
        /// ファイルパスからファイルタイプを検出する
        /// </summary>
        /// <param name="filePathList"></param>
        /// <returns></returns>
        public static MediaFileTypeEnum[] CheckFileTypes(string[] filePathList)
        {
            // Keeps input order, so result index i describes filePathList[i]; a null array throws
            // from Select.
            return filePathList.Select(x => ChecKFileType(x)).ToArray();
        }

        /// <summary>
        /// ファイルパスからファイルタイプを検出する
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static MediaFileTypeEnum ChecKFileType(string filePath)
        {
            ILogger logger = AppControllerProvider.Instance.Logger;

            // The directory test comes first, so a folder named "x.mp3" is reported as DIRECTORY,
            // not MP3.
            DirectoryInfo di = new DirectoryInfo(filePath);
            if (di.Exists) return MediaFileTypeEnum.DIRECTORY;

            FileInfo fi = new FileInfo(filePath);
            if (fi.Exists)
            {
                // Windows names are case-insensitive, so "SONG.MP3" is MP3 too.
                switch (fi.Extension.ToLowerInvariant())
                {
                    case ".mp3":
                        return MediaFileTypeEnum.MP3;
                    case ".wma":
                        return MediaFileTypeEnum.WMA;
                    case ".wpl":
                        return MediaFileTypeEnum.PLAYLIST;
                }
            }
            // Reached for paths that do not exist and for existing files with any other extension,
            // including files with none.
            return MediaFileTypeEnum.OTHER;
        }

        /// <summary>
        /// WPLファイルからプレイリストを読み込む
        /// </summary>
        /// <param name="wplFile"></param>
        /// <param name="logger"></param>
        /// <returns></returns>
        public static PlayList LoadPlayList(FileInfo wplFile, ILogger logger)
        {
            // Opens a log scope that the PrintPop just before the return closes.
            logger.PrintPush(LogLevel.DEBUG, $"start load playlist {wplFile.FullName}");

            PlayList playList = new PlayList()
            {
                PlayListFile = wplFile,
            };

            XmlReader xr = new XmlReader();
            // Absolute file URI of the playlist; a relative src such as "music/a.mp3" in
            // C:\lists\p.wpl resolves to C:\lists\music\a.mp3, while an absolute src replaces the
            // base entirely.
            Uri wamRootUri = new Uri(wplFile.FullName);
            XmlNode xnWam = xr.LoadFromFile(wplFile.FullName);

            // The title element is optional; without it the playlist title stays null.
            XmlNode? titleNode = xnWam.FindNode("head", "title");
            if (titleNode != null)
            {
                playList.Title = titleNode.Text;
            }

            // Only media elements under body/seq are read, and their document order becomes the
            // playlist order.
            XmlNode[] mediaNodes = xnWam.FindNodes("body", "seq", "media");
            foreach (XmlNode mediaNode in mediaNodes)
            {
                string? src = mediaNode.Attributes["src"];
                var mediaUri = new Uri(wamRootUri, src);
                logger.Print(LogLevel.DEBUG, mediaUri.LocalPath);
                FileInfo mediaFi = new FileInfo(mediaUri.LocalPath);
                // Missing files are only logged, so the playlist can hold fewer entries than the
                // WPL lists.
                if (mediaFi.Exists)
                {
                    logger.Print(LogLevel.DEBUG, $"add media file {mediaFi.FullName}");
                    // Existing files classed as PLAYLIST, DIRECTORY or OTHER match no case and are
                    // dropped without a log entry.
                    switch (ChecKFileType(mediaFi.FullName))
                    {
                        case MediaFileTypeEnum.MP3:
                            playList.PlayMediaList.Add(DetectMP3File(mediaFi, logger));
                            break;
                        case MediaFileTypeEnum.WMA:
                            playList.PlayMediaList.Add(DetectWMAFile(mediaFi, logger));
                            break;

                    }
                }
                else
                {
                    logger.Print(LogLevel.DEBUG, $"not exists media file {mediaFi.FullName}");
                }
            }
            logger.PrintPop();

            return playList;
        }

        /// <summary>
        /// Reads ID3v2 tags from the start of the file. A file shorter than the 10-byte header
        /// throws InvalidDataException after its log scope is popped. Fields whose frames are
        /// absent stay null.
        /// </summary>
        public static MediaFile DetectMP3File(FileInfo src, ILogger logger)
        {
            logger.PrintPush(LogLevel.DEBUG, $"detect mp3 file [{src.FullName}]");

            if (src.Length < MP3_MINIMUM_HEADER_LENGTH)
            {
                logger.PrintPop();
                throw new System.IO.InvalidDataException($"{src.FullName} is smaller than minimum size of mp3.");
            }

            MediaFile mediaData = new MediaFile()
            {
                File = src,
            };

            using (var fs = new FileStream(src.FullName, FileMode.Open, FileAccess.Read))
            {
                int pos = 0;
                // id3 (max 10 bytes)
                byte[] id3_header = new byte[MP3_MINIMUM_HEADER_LENGTH];
                int readLen = fs.Read(id3_header, pos, (int)MP3_MINIMUM_HEADER_LENGTH);
                // V3 "ID3" V4 "ID4"
                logger.Print(LogLevel.ALL, $"mp3 header. {id3_header[0]:x}, {id3_header[1]:x}, {id3_header[2]:x}");
                logger.Print(LogLevel.ALL, $"ID3 tag version. {id3_header[3]:x}, {id3_header[4]:x}");
                logger.Print(LogLevel.ALL, $"ID3 tag flags. {id3_header[5]:x}");
                // Tag size from header bytes 6 to 9, decoded as a synchsafe integer.
                long flame_size_in_total = SyncSafe(id3_header, 6);
                logger.Print(LogLevel.ALL, $"ID3 header size. {flame_size_in_total}");
                pos += readLen;

                // Header Extend Flag
                if ((id3_header[5] & 0x20) != 0)
                {
                    // Six bytes are read, the four size bytes and two more, and the Seek below
                    // subtracts them; for example a v2.4 extended header of size 12 leaves 6 bytes
                    // to skip.
                    byte[] extHeader = new byte[6];
                    readLen = fs.Read(extHeader, 0, 6);
                    long extHeaderSize = SyncSafe(extHeader, 0);
                    logger.Print(LogLevel.ALL, $"ID3 extend header size. {extHeaderSize}");
                    pos += readLen;
                    // The rest of the extended header is skipped. Its v2.3 size leaves out the
                    // four size bytes, and its v2.4 size counts them.
                    pos = (int)fs.Seek(id3_header[3] == 0x3 ? extHeaderSize - 2 : extHeaderSize - 6, SeekOrigin.Current);
                }

                // Each pass reads one 10-byte frame header and then consumes its body, keeping the
                // stream on the next header. The loop stops at padding, because zero bytes fail
                // the ID check. It also stops at a size that runs past the end of the file, or at
                // a tag version below 3.
                while (true)
                {
                    Id3FrameInfo? id3FrameInfo = null;
                    // Versions below 3 (ID3v2.2 uses three-character frame IDs) leave id3FrameInfo
                    // null, ending the loop on the first pass.
                    if (3 <= id3_header[3])
                    {
                        byte[] frame_header = new byte[10];
                        readLen = fs.Read(frame_header, 0, 10);

                        // Frame IDs must be four characters from A-Z or 0-9; padding or unrelated
                        // bytes end the scan.
                        if (!IsValidFrameID(frame_header))
                        {
                            break;
                        }

                        // Ver3.0の場合は4Byte整数
                        long frame_size = id3_header[3] == 0x3 ?
                            (frame_header[4] << 24) + (frame_header[5] << 16) + (frame_header[6] << 8) + frame_header[7] :
                            SyncSafe(frame_header, 4);
                        // Keeps the parsers' buffer sizes sane: a negative size (top bit set in a
                        // v2.3 size) or one larger than the bytes left ends the scan.
                        if (frame_size < 0 || frame_size > fs.Length - fs.Position)
                        {
                            break;
                        }
                        // Casting bytes straight to chars is exact here because IsValidFrameID
                        // admitted only ASCII digits and capitals.
                        id3FrameInfo = new Id3FrameInfo()
                        {
                            FrameID = new string(new[] {
                                (char)frame_header[0], (char)frame_header[1], (char)frame_header[2],(char)frame_header[3] }),
                            FrameSize = (int)frame_size,
                        };
                        logger.Print(LogLevel.ALL, $"ID3 Header Frame: [{id3FrameInfo.FrameID}], size {id3FrameInfo.FrameSize}.");
                        pos += readLen;
                    }
                    if (id3FrameInfo != null)
                    {
                        // TIT2 holds the title and TPE1 the lead artist in ID3v2; a later
                        // duplicate frame overwrites the value from an earlier one.
                        switch (id3FrameInfo.FrameID)
                        {
                            case "TIT2":
                                mediaData.Title = ParseTIT2(fs, id3FrameInfo.FrameSize);
                                break;
                            case "TPE1":
                                mediaData.Author = ParseTPE1(fs, id3FrameInfo.FrameSize);
                                break;
                            case "APIC":
                                var artwork = ParseAPIC(fs, id3FrameInfo.FrameSize);
                                // A picture that fails to parse keeps any artwork already taken
                                // from an earlier APIC frame.
                                if (artwork == null) break;
                                mediaData.Artwork = artwork;
                                break;
                            default:
                                // Unused frames are skipped by seeking past their body so the next
                                // header lines up.
                                fs.Seek(id3FrameInfo.FrameSize, SeekOrigin.Current);
                                break;
                        }

                        pos += id3FrameInfo.FrameSize;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            logger.PrintPop();

            return mediaData;
        }

        /// <summary>
        /// Tests only the first four bytes, the ID part of the 10-byte frame header the caller
        /// passes.
        /// </summary>
        private static bool IsValidFrameID(byte[] bytes)
        {
            return IsValidFrameIDCharacter(bytes[0]) && IsValidFrameIDCharacter(bytes[1]) && IsValidFrameIDCharacter(bytes[2]) && IsValidFrameIDCharacter(bytes[3]);
        }

        private static bool IsValidFrameIDCharacter(byte b)
        {
            // Accepts ASCII '0'-'9' (48-57) and 'A'-'Z' (65-90); lowercase letters and zero
            // padding fail.
            return 48 <= b && b <= 57 || 65 <= b && b <= 90;
        }

        /// <summary>
        /// Decodes four big-endian bytes at 7 bits each, taking every byte's top bit as zero: bytes
        /// 00 00 02 01 give 2*128 + 1 = 257.
        /// </summary>
        public static long SyncSafe(byte[] src, int offset)
        {
            return (src[offset] << 21) + (src[offset + 1] << 14) + (src[offset + 2] << 7) + src[offset + 3];
        }

        /// <summary>
        /// タイトル情報の取得
        /// </summary>
        /// <param name="s"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private static string ParseTIT2(Stream s, int size)
        {
            return ParseStringTag(s, size);
        }

        /// <summary>
        /// アーティストの取得
        /// </summary>
        /// <param name="s"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private static string ParseTPE1(Stream s, int size)
        {
            return ParseStringTag(s, size);

        }

        /// <summary>
        /// Consumes size bytes from the stream: one encoding byte, then size-1 text bytes. A size
        /// of 0 returns null without reading.
        /// </summary>
        private static string ParseStringTag(Stream s, int size)
        {
            if (size < 1)
            {
                return null;
            }
            byte[] encType = new byte[1];
            byte[] bytes = new byte[size - 1];

            s.Read(encType, 0, 1);
            s.Read(bytes, 0, size - 1);
            try
            {
                // Only code 1 is decoded as little-endian UTF-16. Code 0 and every other code,
                // including 2 and 3 (UTF-16BE and UTF-8 in ID3v2.4), go through
                // EncodingUtils.DetectJapanese.
                switch (encType[0])
                {
                    case 0x00:
                        return EncodingUtils.DetectJapanese(bytes, new UTF8Encoding(false)).GetString(bytes);
                    case 0x01:
                        return Encoding.Unicode.GetString(bytes);
                    default:
                        return EncodingUtils.DetectJapanese(bytes, new UTF8Encoding(false)).GetString(bytes);
                }
            }
            catch (Exception ex)
            {
                // A decoding failure gives null, which leaves the title or author unset.
                return null;
            }
        }

        /// <summary>
        /// APICのアートワーク情報
        /// </summary>
        /// <param name="s"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private static BitmapImage? ParseAPIC(Stream s, int size)
        {
            // The whole frame is read before any check, so the stream always advances by size
            // bytes, even when null is returned.
            byte[] artwork = new byte[size];
            int pos = 0;

            s.Read(artwork, 0, size);
            if (size < 1)
            {
                return null;
            }

            // 1Byte目はエンコード方式
            var enc = artwork[0];

            // 本来はMIMEが入るが、png/jpgしか存在しないので決め打ちする
            long mimePos = pos + 1;
            // Frame layout: encoding byte, NUL-terminated MIME type, one picture-type byte, a
            // terminated description, then the image bytes. Each step returns null if a terminator
            // is missing or the data runs out.
            var mimeEnd = SeekNull(artwork, (int)mimePos);
            if (mimeEnd < 0)
            {
                return null;
            }
            string? mimeType = new UTF8Encoding(false).GetString(artwork, (int)mimePos, (int)(mimeEnd - mimePos));
            // Example: 00 "image/png" 00 03 00 followed by image bytes gives mimeEnd 10, the
            // picture type at 11, an empty description ending at 12, and image data from 13.
            pos = mimeEnd + 1;
            if (pos >= size)
            {
                return null;
            }

            // 画像の種類は常に＝３（フロントカバー）
            var imgType = artwork[pos];
            pos++;
            if (pos >= size)
            {
                return null;
            }

            // 説明文の解析
            if (artwork[pos] == 0xFF || artwork[pos] == 0xFE)
            {
                var textEnd = SeekNullUnicode(artwork, pos);
                if (textEnd < 0)
                {
                    return null;
                }
                // Skips both terminator bytes.
                pos = textEnd + 2;
            }
            else
            {
                var textEnd = SeekNull(artwork, pos);
                if (textEnd < 0)
                {
                    return null;
                }
                string text = new UTF8Encoding(false).GetString(artwork, pos, textEnd - pos);
                pos = textEnd + 1;
            }
            // A pos equal to size passes and leaves an empty image array.
            if (pos > size)
            {
                return null;
            }

            byte[] imgArray = new byte[size - pos];
            Array.Copy(artwork, pos, imgArray, 0, size - pos);
            using (var memstream = new MemoryStream(imgArray))
            {
                BitmapImage? bmp;
                try
                {
                    bmp = new BitmapImage();
                    bmp.BeginInit();
                    // OnLoad makes EndInit decode the whole image, so the bitmap no longer needs
                    // the stream closed below.
                    bmp.CacheOption = BitmapCacheOption.OnLoad;
                    bmp.StreamSource = memstream;
                    bmp.EndInit();
                }
                catch (Exception e)
                {
                    // Undecodable image data gives null, which the APIC caller treats as no
                    // artwork.
                    bmp = null;
                }
                finally
                {
                    memstream.Close();
                }
                return bmp;
            }
        }

        /// <summary>
        /// Returns the index of the first zero byte at or after start, or -1 if there is none.
        /// </summary>
        private static int SeekNull(byte[] bytes, int start)
        {
            for (var i = start; i < bytes.Length; i++)
            {
                if (bytes[i] == 0x00)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Steps two bytes at a time from start, so only aligned UTF-16 units are tested and the
        /// index of the first byte of the pair, or -1, is returned. With 'A' stored as 41 00, the
        /// terminator at start+2 matches. The odd pair at start+1 is never examined.
        /// </summary>
        private static int SeekNullUnicode(byte[] bytes, int start)
        {
            for (var i = start; i < bytes.Length - 1; i += 2)
            {
                if (bytes[i] == 0x00 && bytes[i + 1] == 0x00)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads the ASF Header Object: 16-byte GUID, 8-byte size, 4-byte child count and two
        /// reserved bytes, 30 in all. Shorter files throw after the log scope is popped. Only the
        /// low 32 bits of sizes and the low 16 bits of the count are decoded.
        /// </summary>
        public static MediaFile DetectWMAFile(FileInfo src, ILogger logger)
        {
            logger.PrintPush(LogLevel.DEBUG, $"detect wma file [{src.FullName}]");
            if (src.Length < WMA_MINIMUM_HEADER_LENGTH)
            {
                logger.PrintPop();
                throw new System.IO.InvalidDataException($"{src.FullName} is smaller than minimum size of wma.");
            }

            MediaFile mediaData = new MediaFile()
            {
                File = src,
            };


            using (var fs = new FileStream(src.FullName, FileMode.Open, FileAccess.Read))
            {
                int pos = 0;

                byte[] header = new byte[WMA_MINIMUM_HEADER_LENGTH];
                int readLen = fs.Read(header, 0, (int)WMA_MINIMUM_HEADER_LENGTH);
                byte[] guidBytes = new byte[16];
                Array.Copy(header, guidBytes, 16);
                Guid headerObjectId = new Guid(guidBytes);
                UInt32 objectSize = (UInt32)(header[16] + (header[17] << 8) + (header[18] << 16) + (header[19] << 24));
                // Child count from bytes 24 and 25, little-endian; for example 07 00 gives 7
                // objects to scan.
                UInt32 numberHeaderObjects = (UInt32)(header[24] + (header[25] << 8));
                // Every child object that the stored count names is scanned.
                for (int l = 0; l < numberHeaderObjects; ++l)
                {
                    // Each child starts with a 24-byte GUID-plus-size header, and the size decoded
                    // below counts those 24 bytes.
                    readLen = fs.Read(header, 0, 24);
                    pos += readLen;
                    guidBytes = new byte[16];
                    Array.Copy(header, guidBytes, 16);
                    Guid objectId = new Guid(guidBytes);
                    objectSize = (UInt32)(header[16] + (header[17] << 8) + (header[18] << 16) + (header[19] << 24));

                    logger.Print(LogLevel.ALL, $"object id: {objectId}");
                    logger.Print(LogLevel.ALL, $"object size: {objectSize}");

                    // Sizes of 24 or less are treated as header-only, and no body is read for
                    // them.
                    if (24 < objectSize)
                    {
                        // Stops the scan when the body would run past the end of the file, before
                        // any buffer is allocated for it.
                        if (objectSize - 24 > fs.Length - fs.Position)
                        {
                            break;
                        }
                        byte[] bytes = new byte[objectSize - 24];
                        readLen = fs.Read(bytes, 0, (int)(objectSize - 24));
                        if (GUID_CONTENT_DESCRIPTION == objectId && 10 <= bytes.Length)
                        {
                            UInt32 titleLen = (UInt32)(bytes[0] + (bytes[1] << 8));
                            UInt32 authorLen = (UInt32)(bytes[2] + (bytes[3] << 8));
                            // Both strings must fit inside the body; for example titleLen 10 and
                            // authorLen 8 need at least 28 bytes, and the author starts at offset
                            // 20.
                            if (10 + titleLen + authorLen <= bytes.Length)
                            {
                                byte[] titleBytes = new byte[titleLen];
                                Array.Copy(bytes, 10, titleBytes, 0, titleLen);
                                byte[] authorBytes = new byte[authorLen];
                                Array.Copy(bytes, (10 + titleLen), authorBytes, 0, authorLen);
                                UnicodeEncoding ue = new UnicodeEncoding();
                                // The stored lengths count the terminating NUL, which is dropped.
                                mediaData.Title = ue.GetString(titleBytes).TrimEnd('\0');
                                mediaData.Author = ue.GetString(authorBytes).TrimEnd('\0');
                                logger.Print(LogLevel.ALL,$"title: {mediaData.Title}");
                                logger.Print(LogLevel.ALL,$"author: {mediaData.Author}");

                                //  アートワークの読み込み
                                mediaData.Artwork = LoadArtwork(src.Directory!, logger);
                            }
                        }
                        pos += (int)(objectSize - 24);
                    }
                }
            }
            logger.PrintPop();

            return mediaData;
        }

        /// <summary>
        /// Picks the largest .jpg or .png file in the folder by byte length. The extension
        /// comparison is exact, so "cover.JPG" is not matched.
        /// </summary>
        private static BitmapImage? LoadArtwork(DirectoryInfo di, ILogger logger)
        {
            var image = di.GetFiles()
                .Where(x =>
                    (x.Extension == ".jpg" ||
                     x.Extension == ".png")
                )
                .OrderByDescending(x =>
                    x.Length
                )
                .FirstOrDefault();
            if (image != null)
            {
                logger.Print(LogLevel.ALL, $"artwork from file {image.FullName}");
                try
                {
                    var bmp = new BitmapImage();
                    bmp.BeginInit();
                    bmp.UriSource = new Uri(image.FullName);
                    bmp.EndInit();
                    return bmp;
                }
                catch (Exception ex)
                {
                    // A load failure yields null, so the media file simply has no artwork.
                    return null;
                }
            }
            else
            {
                logger.Print(LogLevel.ALL, $"image file for artwork not found.");
                return null;
            }
        }

        /// <summary>
        /// Size of the fixed ID3v2 header; shorter files are rejected before any read.
        /// </summary>
        private static readonly UInt32 MP3_MINIMUM_HEADER_LENGTH = 10;

        /// <summary>
        /// Size of the ASF Header Object's fixed part, read before its child objects.
        /// </summary>
        private static readonly UInt32 WMA_MINIMUM_HEADER_LENGTH = 30;
        /// <summary>
        /// Identifies the ASF Content Description object, which holds the title and author strings.
        /// </summary>
        private static readonly Guid GUID_CONTENT_DESCRIPTION = new Guid("{75B22633-668E-11CF-A6D9-00AA0062CE6C}");

        /// <summary>
        /// Frame ID and body size taken from one ID3 frame header; the two flag bytes are not kept.
        /// </summary>
        private class Id3FrameInfo
        {
            public string FrameID { get; set; }
            public int FrameSize { get; set; }
        }
    }
}
