namespace DBQuery.Common
{
    using DBQuery.BusinessEntity;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Text;

    /// <summary>
    /// Helpers for the temp and export folders, names built from text, field and type lookups, and
    /// text drawn on an image.
    /// </summary>
    public static class GlobalUtil
    {
        /// <summary>
        /// 0x3e8 is 1000.
        /// </summary>
        public const int DOCUMENT_BUFFER = 0x3e8;
        public const double WORD_WRAP_WARNING_SIZE = 1E+06;
        public const string CMD_SERVER_NAME_SWITCH = "-S";
        public const string CMD_SERVER_PORT_SWITCH = "-O";
        public const string CMD_SERVER_USERNAME_SWITCH = "-U";
        public const string CMD_SERVER_USER_PW_SWITCH = "-P";
        public const string APPLICATION_NAME = "DBArchive";
       
        /// <summary>
        /// Get Temp Path Function
        /// </summary>
        /// <param name="bufferLen"></param>
        /// <param name="buffer"></param>
        /// <returns></returns>
        public static int GetTempPath(int bufferLen, StringBuilder buffer)
        {
            // Returns the length that the Win32 call gives back, or 0 when the call fails.
            int length = 0;
            try
            {
                length = Win32Lib.GetTempPath(bufferLen, buffer);
            }
            catch (Exception ex)
            {
                // Throwing it again this way resets the stack trace to this line.
                throw ex;
            }
            return length;
        }
        
        public static string AllocateTemporaryDirectory()
        {

            // The buffer holds 256 characters, the same size passed to GetTempPath.
            StringBuilder lpBuffer = new StringBuilder(0x100);
            string tempPath = string.Empty;             
            string applicationTemporaryFolder = string.Empty;
            int bufferLen = 0;

            bufferLen = GetTempPath(0x100, lpBuffer);
            // A length of 0 means the call failed; the folder is then built from an empty string
            // and becomes a relative path.
            if (bufferLen != 0)
            {
                // Cuts the buffer to the length returned; the Win32 temp path ends with a
                // backslash, so the name is added straight after it.
                tempPath = lpBuffer.ToString().Substring(0, bufferLen);
            }
            applicationTemporaryFolder = tempPath + ConstantData.ApplicationName;            
            try
            {
                // Makes the folder only when it is not there yet, so calling this again is
                // harmless.
                if (Directory.Exists(applicationTemporaryFolder) == false)
                    Directory.CreateDirectory(applicationTemporaryFolder);
            }
            catch (Exception exception)
            {
                throw exception;
            }
            return applicationTemporaryFolder;

        }

        /// <summary>
        /// Converts text into a file path
        /// </summary>
        /// <param name="text"></param>
        /// <returns></returns>
        public static string ConvertToFilePath(string text)
        {
            // Reads the text two characters at a time and puts a backslash before each pair after
            // the first, so "123456" becomes "12\34\56". A letter, digit, space, quote, colon, dot
            // or backslash is kept, and any other character becomes '_'.
            int asciiCode = 0;
            string path = string.Empty;

            for (int i = 0; i < text.Length; i++)
            {
                // True only on even indexes 0, 2, 4 and so on, so each pass handles one pair.
                if (((i + 1) % 2) == 1)
                {
                    asciiCode = text[i];
                    // Because of "i > 1" no backslash goes before the first pair, at index 0.
                    if (i > 1)
                    {
                        path = path + "\\";
                    }

                    if (asciiCode == Asc(" "))
                    {
                        // A space at the last index of the text becomes "__".
                        if ((i + 1 == text.Length) || (text.Substring(i + 1, 1) == string.Empty))
                        {
                            path = path + "__";
                            continue;
                        }
                    }

                    if (((asciiCode >= Asc("A")) && (asciiCode <= Asc("Z"))) ||
                               ((asciiCode >= Asc("a")) && (asciiCode <= Asc("z"))) ||
                               ((asciiCode >= Asc("0")) && (asciiCode <= Asc("9"))) ||
                               ((asciiCode == Asc(" ")) || (asciiCode == Asc("\""))) ||
                               ((asciiCode == Asc(":")) || (asciiCode == Asc("."))) ||
                               (asciiCode == Asc("\\")))
                    {
                        path = path + Chr(asciiCode);
                    }
                    else
                        path = path + "_";

                    // An odd length leaves a last character with no partner; it is written alone
                    // after its backslash.
                    if (i < text.Length - 1)
                    {
                        asciiCode = text[i + 1];
                        if (((asciiCode >= Asc("A")) && (asciiCode <= Asc("Z"))) ||
                          ((asciiCode >= Asc("a")) && (asciiCode <= Asc("z"))) ||
                          ((asciiCode >= Asc("0")) && (asciiCode <= Asc("9"))) ||
                          ((asciiCode == Asc(" ")) || (asciiCode == Asc("\""))) ||
                          ((asciiCode == Asc(":")) || (asciiCode == Asc("."))) ||
                          (asciiCode == Asc("\\")))
                            path = path + Chr(asciiCode);
                        else
                            path = path + "_";
                    }
                }
            }
            return path;

        }

        /// <summary>
        /// Get file name from full path
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static string GetFileName(string fullName)
        {
            // A backslash at index 0 does not count, so "\a" is returned whole.
            if (fullName.LastIndexOf("\\") > 0)
                return fullName.Substring(fullName.LastIndexOf("\\") + 1);
            else
                return fullName;
        }

        /// <summary>
        /// Get file path from full path
        /// </summary>
        /// <param name="fullName"></param>
        /// <returns></returns>
        public static string GetFilePath(string fullName)
        {
            // When there is no backslash after index 0 this returns an empty string and not the
            // input.
            if (fullName.LastIndexOf("\\") > 0)
                return fullName.Substring(0, fullName.LastIndexOf("\\"));
            else
                return string.Empty;
        }
        /// <summary>
        /// Returns the local cache folder of a blob
        /// </summary>
        /// <param name="blobHandle"></param>
        /// <returns></returns>
        public static string GetLocalBlobCacheDir(int blobHandle)
        {
            // The handle is split into folders of two digits under the temp folder; 12345 gives
            // ...\12\34\5.
            string result = AllocateTemporaryDirectory() + "\\" + ConvertToFilePath(blobHandle.ToString());

            if (Directory.Exists(result) == false)
                Directory.CreateDirectory(result);

            return result;
        }


        /// <summary>
        /// Returns the local export cache folder
        /// </summary>
        /// <returns></returns>
        public static string GetLocalExportCacheDir()
        {
            string result = string.Empty;
            // The result ends with a backslash, so a file name can be added straight after it.
            result = AllocateTemporaryDirectory() + "\\Export\\";        

            if (Directory.Exists(result) == false)
                Directory.CreateDirectory(result);

            return (result);

        }  

    /// <summary>
    /// Checks whether the file exists, and delete it.
    /// </summary>
    /// <param name="filePath"></param>
        public static void DeleteFile(string filePath)
        {
            // Only files whose names start with "ema" in the folder of filePath are removed;
            // filePath is expected to end in a backslash.
            string pattern = filePath + "ema*.*";
            string folder = Path.GetDirectoryName(pattern);
            // A folder that does not exist counts as no matching files.
            string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, Path.GetFileName(pattern)) : new string[0];
            if (files.Length > 0)
            {
                foreach (string file in files)
                    File.Delete(file);
            }
            else
                throw new Exception("File is not exist");
        }

        /// <summary>
        /// Gets the ASCII code of a character.
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public static int Asc(string c)
        {
            // Only the first character counts, and an empty string throws.
            return (int)c[0];
        }

        /// <summary>
        /// Converts ASCII to a character
        /// </summary>
        /// <param name="code"></param>
        /// <returns></returns>
        public static string Chr(int code)
        {
            // Convert.ToChar throws for a code below 0 or above 65535.
            return Convert.ToChar(code).ToString();
        }
        /// <summary>
        /// Determine if the field path and return the field
        /// </summary>
        /// <param name="docType"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static Field FindFieldFromDocumentType(DocumentType docType, string fieldName)
        {
            // Returns the first field whose name matches exactly, with upper and lower case
            // counted, or null when none does.
            foreach (Field field in docType.Fields)
            {
                if (field.FieldName == fieldName)
                    return field;
            }
            return null;
        }


        /// <summary>
        /// Determine if the field path and return the field values
        /// </summary>
        /// <param name="document"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static FieldValue GetFieldValueFromDocument(Document document, string fieldName)
        {
            // Returns the first value whose field name matches exactly, or null when none does.
            foreach (FieldValue field in document.FieldValues)
            {
                if (field.FieldName == fieldName)
                    return field;
            }
            return null;
        }

        /// <summary>
        ///  Get the documents from DocumentTypes
        /// </summary>
        /// <param name="docTypes"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static DocumentType GetDocumentType(List<DocumentType> docTypes, string name)
        {
            // Returns the first type with the exact name, or null when none does.
            foreach (DocumentType dt in docTypes)
            {
                if (dt.DocumentTypeName == name)
                    return dt;
            }
            return null;
        }

        /// <summary>
        /// Get Index
        /// </summary>
        /// <param name="array"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static int GetIndex(List<int> array, int value)
        {
            // Returns the matching value itself, not where it is in the list; -1 means the value
            // was not found.
            foreach (int item in array)
            {
                if (item.Equals(value))
                {
                    return item;
                }
            }
            return -1;
        }

        /// <summary>
        /// Extract File Name
        /// </summary>
        /// <param name="enterString"></param>
        /// <returns></returns>
        public static string ExtractFileName(string enterString)
        {
            string result = string.Empty;
            string character = string.Empty;

            // Keeps the characters up to the first '\0', for text that comes out of a buffer
            // filled by a Win32 call.
            for (int i = 0; i < enterString.Length; i++)
            {
                character = enterString.Substring(i, 1);
                if (character == Convert.ToChar(0).ToString())
                {
                    return result;
                }
                result += character;
            }

            return result;
        }

        /// <summary>
        /// Get Short Path Name to LongPath
        /// </summary>
        /// <param name="longPath"></param>
        /// <param name="shortPath"></param>
        /// <returns></returns>
        public static string GetShortPathName(string longPath, StringBuilder shortPath)
        {
            // Tells the Win32 call the buffer holds 256 characters, so shortPath must have room
            // for at least that many.
            uint nBufferLength = 256;
            Win32Lib.GetShortPathName(longPath, shortPath, nBufferLength);

            return shortPath.ToString() ;
        }


        /// <summary>
        /// Strip From Right
        /// </summary>
        /// <param name="name"></param>
        /// <param name="delim"></param>
        /// <returns></returns>
        public static string StripFromRight(string name, string delim)
        {
            // With no delim, LastIndexOf gives -1 and the whole string is returned; "a\b\c" with
            // "\" gives "c".
            return name.Substring(name.LastIndexOf(delim) + 1, name.Length - name.LastIndexOf(delim) - 1);
        }

        /// <summary>
        /// Convert a text into a Bitmap save it in the file path
        /// </summary>
        /// <param name="text"></param>
        /// <param name="fileName"></param>
        public static void ConvertTextToBitmap(string text, string fileName)
        {
            // Draws black 9pt Arial text 5 pixels in from the top left of a white 800 x 300 image.
            System.Drawing.Color textColor = System.Drawing.Color.Black;
            System.Drawing.Color backColor = System.Drawing.Color.White;
            System.Drawing.Font font = new System.Drawing.Font("Arial", 9);
            System.Drawing.PointF point = new System.Drawing.PointF(5, 5);
            System.Drawing.Bitmap originBMP = new System.Drawing.Bitmap(800, 300);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(originBMP);
            System.Drawing.SolidBrush backBrush = new System.Drawing.SolidBrush(backColor);
            System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(textColor);
            g.FillRectangle(backBrush, 0, 0, 800, 300);
            g.DrawString(text, font, textBrush, point);
           
            // Save with only a file name writes the image in PNG format, whatever extension the
            // name has.
            originBMP.Save(fileName);
            g.Dispose(); font.Dispose(); backBrush.Dispose(); textBrush.Dispose(); originBMP.Dispose();

        }
        /// <summary>
        /// Create Graphic for Text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public static Bitmap CreateGraphic(string text, int width, int height)
        {

            System.Drawing.Color textColor = System.Drawing.Color.Black;
            System.Drawing.Color backColor = System.Drawing.Color.White;
            System.Drawing.Font font = new System.Drawing.Font("Arial", 9);
            System.Drawing.PointF point = new System.Drawing.PointF(5, 5);
            // The whole image is painted white. The caller owns the returned image and should
            // dispose it.
            System.Drawing.Bitmap originBMP = new System.Drawing.Bitmap(width, height);
            System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(originBMP);
            System.Drawing.SolidBrush backBrush = new System.Drawing.SolidBrush(backColor);
            System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(textColor);
            g.FillRectangle(backBrush, 0, 0, width, height);
            g.DrawString(text, font, textBrush, point);
            g.Dispose(); font.Dispose(); backBrush.Dispose(); textBrush.Dispose();

            return originBMP;

        }

        /// <summary>
        /// Returns a unique file name
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="blob"></param>
        /// <param name="extension"></param>
        /// <returns></returns>
        public static string GetBlobFileName(string folder, int blob, string extension)
        {
            // Adds "(1)", "(2)" and so on until no file has that name; folder must end in a
            // separator and the extension must start with a dot, such as ".tif". Another process
            // can still make the file between this check and its use.
            string fileName = string.Empty;
            int count = 0;
            while (true)
            {
                if (count == 0)
                {
                    fileName = folder + blob + extension;
                }
                else
                {
                    fileName = folder + blob + "(" + count.ToString() + ")" + extension;
                }
                if (!File.Exists(fileName))
                {
                    break;
                }

                count++;
            }
            return fileName;
        }

    }
}
