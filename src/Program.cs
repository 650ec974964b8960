/*
 * Command-line tool that encrypts or decrypts either a single argument string or a whole file with
 * a key, by calling the SEED class from the EsCrypt library. Main checks the arguments, picks one
 * of four modes, checks the file paths for the file modes, and then passes the key and content to
 * SEED. In string mode the result is printed; in file mode the result bytes are written to the
 * output path and a success line is printed. Failures reach one outer catch, which sets exit code
 * 1. The private test methods also run XOR and GENERAL round trips.
 */
using System;
using System.Text;
using System.IO;

using EsCrypt;

namespace SeedCsCui
{
    class Program
    {
        /// <summary>
        /// Prints usage text only and leaves the exit code unchanged, so a help display still ends
        /// with code 0.
        /// </summary>
        static void displayHelp()
        {
            string strBuf;
            strBuf = "***** EsCryptCui *****" + Environment.NewLine;
            strBuf += " * desc" + Environment.NewLine;
            strBuf += "   : String Crypt Tool" + Environment.NewLine;
            strBuf += " * usage" + Environment.NewLine;
            strBuf += "   : EsCryptCui [ e | d ] (keystring) (string to encrypt/decrypt) " + Environment.NewLine;
            strBuf += "   : EsCryptCui [ ef | df] (keystring) (input file path) (output file path)" + Environment.NewLine;
            strBuf += " * params" + Environment.NewLine;
            strBuf += "   : [e|d|ef|df] Encrypt | Decrypt | EncryptFile | DecryptFile" + Environment.NewLine;
            strBuf += "   : (keystring) cryption key. 16 char will be valid" + Environment.NewLine;
            strBuf += "   : (string) string to encrypt/decrypt" + Environment.NewLine;
            strBuf += "       ::encrypt : plain string" + Environment.NewLine;
            strBuf += "       ::decrypt : base64 encoded string" + Environment.NewLine;
            strBuf += "   : (input file path) src file path to encrypt/decrypt" + Environment.NewLine;
            strBuf += "   : (output file path) dest file path to encrypt/decrypt" + Environment.NewLine;
            strBuf += " * returns" + Environment.NewLine;
            strBuf += "   : (encryption) base64 encrypted string" + Environment.NewLine;
            strBuf += "   : (decryption) plain string" + Environment.NewLine;
            strBuf += "   : (encrypt file) result message" + Environment.NewLine;
            strBuf += "   : (decrypt file) result message" + Environment.NewLine;
            strBuf += " * about" + Environment.NewLine;
            strBuf += "   : cyravan. co." + Environment.NewLine;
            strBuf += "   : EsCryptCui v1.0.0";
            Console.WriteLine(strBuf);
        }

        /// <summary>
        /// Arguments are: mode, key, then either one content string (e, d) or an input path and an
        /// output path (ef, df).
        /// </summary>
        static void Main(string[] args)
        {
            try
            {
                // Fewer than three arguments can't hold a mode, a key and content, so help is
                // shown. String modes ignore any extra arguments past the third.
                if(args.Length < 3)
                {
                    displayHelp();
                    return;
                }

                // Lower-casing makes the mode case-insensitive: "EF" selects the "ef" branch.
                string strOpt = args[0].ToLower();
                string strKey;
                // strKey is left unassigned. The default case returns, so each path that reaches
                // the mode dispatch below has assigned it.
                string strContent = "";
                string strInputFilePath = "";
                string strOutputFilePath = "";

                switch(strOpt)
                {
                    case "e":
                    case "d":
                        {
                            strKey = args[1];
                            strContent = args[2];
                        }
                        break;
                    case "ef":
                    case "df":
                        {
                            // File modes need exactly four arguments. Three or five both fall back
                            // to help.
                            if (args.Length != 4)
                            {
                                displayHelp();
                                return;
                            }

                            strKey = args[1];
                            strInputFilePath = args[2];
                            strOutputFilePath = args[3];

                            // check file validation
                            if (!File.Exists(strInputFilePath))
                            {
                                Console.WriteLine("[error] input file not exist");
                                Environment.ExitCode = 1;
                                return;
                            }

                            // check dir validation
                            string strOutputDir = Path.GetDirectoryName(strOutputFilePath);
                            // GetDirectoryName gives an empty string for a bare name such as
                            // "out.bin", which means the current directory, so the check is
                            // skipped. For "C:\\tmp\\out.bin" it checks "C:\\tmp". The output file
                            // itself may exist and is overwritten later.
                            if (!string.IsNullOrEmpty(strOutputDir) && !Directory.Exists(strOutputDir))
                            {
                                Console.WriteLine("[error] path for output file not exist");
                                Environment.ExitCode = 1;
                                return;
                            }
                        }
                        break;
                    default:
                        displayHelp();
                        return;
                }
                

                // The switch above has already rejected any other mode, so exactly one of these
                // four branches runs.
                if (strOpt == "e")
                {
                    // The string overload of SEED.Encrypt takes the key as a string. Its result is
                    // printed unchanged. The help text describes it as Base64.
                    Console.WriteLine(Encrypt(strContent, strKey));
                }
                else if (strOpt == "d")
                {
                    // Decrypt expects the ciphertext in the same text form that the e mode prints.
                    Console.WriteLine(Decrypt(strContent, strKey));
                }
                else if (strOpt == "ef")
                {
                    #region encrypt file
                    try
                    {
						// An empty key, for example "" passed from a shell, ends the run with no
						// message and exit code 0.
						if (string.IsNullOrEmpty(strKey))
							return;
                        FileStream fs = new FileStream(strInputFilePath, FileMode.Open, FileAccess.Read);
                        BinaryReader br = new BinaryReader(fs);
                        // The whole input file is read into one buffer before encryption, so
                        // memory use grows with file size.
                        byte[] brBytes = br.ReadBytes((int)fs.Length);
                        br.Close();
                        fs.Close();

                        // The key string becomes bytes through Encoding.Default, the runtime's
                        // default encoding, while the test methods below use UTF-8. A key with
                        // non-ASCII characters can therefore give different key bytes in the two
                        // paths.
                        byte[] encBytes = SEED.Encrypt(brBytes, Encoding.Default.GetBytes(strKey));

                        // FileMode.Create truncates an existing output file. The input is already
                        // closed at this point, so the output path may be the same as the input
                        // path.
                        fs = new FileStream(strOutputFilePath, FileMode.Create, FileAccess.Write);
                        BinaryWriter bw = new BinaryWriter(fs);
                        bw.Write(encBytes);
                        bw.Close();
                        fs.Close();

                        Console.WriteLine("encryption succeeded");
                    }
                    catch (Exception)
                    {
                        // Rethrowing sends the exception to the outer catch, which reports it and
                        // sets the exit code.
                        throw;
                    }
                    #endregion
                }
                else if (strOpt == "df")
                {
                    #region decrypt file
                    try
                    {
						if (string.IsNullOrEmpty(strKey))
							return;
                        FileStream fs = new FileStream(strInputFilePath, FileMode.Open, FileAccess.Read);
                        BinaryReader br = new BinaryReader(fs);
                        // The same whole-file read as in the encrypt branch. The raw ciphertext
                        // bytes go straight to SEED.Decrypt, with no Base64 step.
                        byte[] brBytes = br.ReadBytes((int)fs.Length);
                        br.Close();
                        fs.Close();

                        // The key must become the same bytes that were used for encryption, here
                        // through Encoding.Default again.
                        byte[] decBytes = SEED.Decrypt(brBytes, Encoding.Default.GetBytes(strKey));

                        fs = new FileStream(strOutputFilePath, FileMode.Create, FileAccess.Write);
                        BinaryWriter bw = new BinaryWriter(fs);
                        bw.Write(decBytes);
                        bw.Close();
                        fs.Close();

                        Console.WriteLine("decryption succeeded");
                    }
                    catch (Exception)
                    {
                        throw;
                    }
                    #endregion
                }
            }
            catch (Exception ex)
            {
                // A fixed line goes to standard output and the exception message goes to standard
                // error, so scripts can tell the two apart. The nonzero exit code marks the
                // failure.
                Console.WriteLine("<unknown exception occurred>");
                Console.Error.WriteLine(ex.Message);
                Environment.ExitCode = 1;
            }
        }


        /// <summary>
        /// Thin wrapper that passes the text and the key string to SEED's string overload.
        /// </summary>
        private static string Encrypt(string strContent, string strKey)
        {
            return SEED.Encrypt(strContent, strKey);
        }

        private static string Decrypt(string strContent, string strKey)
        {
            return SEED.Decrypt(strContent, strKey);
        }

        /// <summary>
        /// Round trip with byte keys: the UTF-8 text is encrypted, turned to Base64, decoded from
        /// Base64 and decrypted with the same key bytes and the same third argument.
        /// </summary>
        private static void testSeed()
        {
            byte[] pbUserKey;

            // A 15-character ASCII key gives 15 UTF-8 bytes.
            string strKey = "123456789012345";
            pbUserKey = Encoding.UTF8.GetBytes(strKey);

            // Mixed ASCII and Korean text checks that multi-byte UTF-8 content survives the round
            // trip.
            string orgstr = "1234567  한글도 잘 되나? 89101112";

            #region encrypt
            byte[] encBytes = SEED.Encrypt(Encoding.UTF8.GetBytes(orgstr), pbUserKey, true);
			string encstr = Convert.ToBase64String(encBytes);
            #endregion

            #region decrypt
            byte[] decBytes = SEED.Decrypt(Convert.FromBase64String(encstr), pbUserKey, true);
            string decstr = Encoding.UTF8.GetString(decBytes);
            #endregion

            Console.WriteLine("=== SEED ===");
            Console.WriteLine("[org] " + orgstr);
            Console.WriteLine("[enc] " + encstr);
            Console.WriteLine("[dec] " + decstr);
        }

        /// <summary>
        /// Round trip through XOR's string overloads with a Korean key. The printed [dec] line can
        /// be compared with [org].
        /// </summary>
        private static void testXorCrypt()
        {
            string key = "한글";
            string content = "1234567  한글도 잘 되나? 89101112";

            string encContent = XOR.Encrypt(content, key);
            string decContent = XOR.Decrypt(encContent, key);

            Console.WriteLine("=== XOR ===");
            Console.WriteLine("[org] " + content);
            Console.WriteLine("[enc] " + encContent);
            Console.WriteLine("[dec] " + decContent);
        }

        /// <summary>
        /// Same round trip through GENERAL, with a long English key.
        /// </summary>
        private static void testGeneral()
        {
            string key = "all the good children goes to heaven";
            string content = "1234567  한글도 잘 되나? 89101112";

            string encContent = GENERAL.Encrypt(content, key);
            string decContent = GENERAL.Decrypt(encContent, key);

            Console.WriteLine("=== TOTAL ===");
            Console.WriteLine("[org] " + content);
            Console.WriteLine("[enc] " + encContent);
            Console.WriteLine("[dec] " + decContent);
        }

        /// <summary>
        /// Runs the three tests above, then layers SEED and XOR on the same bytes with one UTF-8
        /// key.
        /// </summary>
        private static void testCrypt()
        {
            testXorCrypt();
            testSeed();
            testGeneral();

            string key = "all the good children goes to heaven";
            string orgstr = "hello my friend, stay a while and listen방가";

            byte[] pbUserKey = Encoding.UTF8.GetBytes(key);
            Console.WriteLine("=== CUSTOM ===");
            Console.WriteLine("[org] " + orgstr);


            byte[] encBytes = SEED.Encrypt(Encoding.UTF8.GetBytes(orgstr), pbUserKey);

            Console.WriteLine("[enc #1] " + Convert.ToBase64String(encBytes));

            // Crypt changes encBytes through the ref parameter. The second call with the same key
            // is printed as [dec #2] so it can be compared with [enc #1].
            XOR.Crypt(ref encBytes, pbUserKey);
            Console.WriteLine("[enc #2] " + Convert.ToBase64String(encBytes));

            XOR.Crypt(ref encBytes, pbUserKey);
            Console.WriteLine("[dec #2] " + Convert.ToBase64String(encBytes));


            // Decrypts whatever bytes are left after the two XOR passes, with the same key bytes
            // used for encryption.
            byte[] decBytes = SEED.Decrypt(encBytes, pbUserKey);

            Console.WriteLine("[dec #1] " + Encoding.UTF8.GetString(decBytes));
        }
    }
}
