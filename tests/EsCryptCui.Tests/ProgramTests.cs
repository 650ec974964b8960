/*
 * Tests the EsCryptCui command-line program end to end by launching its built DLL through dotnet
 * and comparing the printed text and exit codes, then checks the EsCrypt library directly. Each
 * Run call starts a fresh process, so tests share no state beyond their own TempDir directories.
 * String tests round-trip text containing Hangul, and file tests round-trip 1000 random bytes.
 * Error tests pin exact messages and, for most cases, exit code 1. A SEED known-answer test covers
 * both the padded and unpadded modes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

using EsCrypt;
using Xunit;

namespace EsCryptCui.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Mixes ASCII digits, spaces and Hangul so that multi-byte UTF-8 text is exercised in both
        /// directions.
        /// </summary>
        private const string Hangul = "1234567  한글도 잘 되나? 89101112";

        private static string Run(params string[] args) => Run(out _, args);

        // Runs the built program the way a user does and returns what it prints.
        private static string Run(out int exitCode, params string[] args)
        {
            // Decoding stdout as UTF-8 lets the Hangul results compare equal to the constant.
            ProcessStartInfo psi = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                StandardOutputEncoding = Encoding.UTF8,
                UseShellExecute = false,
            };
            // Adding each argument separately keeps values with spaces, such as "file key", as one
            // argument.
            psi.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "EsCryptCui.dll"));
            foreach (string arg in args)
                psi.ArgumentList.Add(arg);
            using Process process = Process.Start(psi)!;
            // Reading all output before WaitForExit avoids a hang if the redirected pipe fills up.
            string output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            exitCode = process.ExitCode;
            // TrimEnd drops the trailing newline, so results compare to bare strings.
            return output.TrimEnd();
        }

        private static string TempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        [Fact]
        public void Help_IsPrintedForTooFewArgumentsUnknownModeAndFileModeWithoutOutput()
        {
            Assert.StartsWith("***** EsCryptCui *****", Run("e", "key"));
            Assert.StartsWith("***** EsCryptCui *****", Run("x", "key", "text"));
            Assert.StartsWith("***** EsCryptCui *****", Run("ef", "key", "in.bin"));
        }

        [Fact]
        public void EncryptThenDecrypt_String_RestoresText_AndKeyPast16CharsIsIgnored()
        {
            string enc = Run("e", "1234567890123456", Hangul);
            Assert.Equal(Hangul, Run("D", "1234567890123456", enc));
            // The ciphertext is identical when extra characters follow the first 16 of the key, so
            // only those 16 affect the result. This matches SEED truncating its key to 16 bytes.
            Assert.Equal(enc, Run("E", "1234567890123456 and the rest", Hangul));
        }

        [Fact]
        public void EncryptThenDecrypt_File_RestoresBytes()
        {
            string dir = TempDir();
            string input = Path.Combine(dir, "in.bin"), enc = Path.Combine(dir, "enc.bin"), dec = Path.Combine(dir, "dec.bin");
            byte[] data = new byte[1000];
            // Seed 1 gives the same bytes on every run, and 1000 is not a multiple of 16, so
            // padding is exercised.
            new Random(1).NextBytes(data);
            File.WriteAllBytes(input, data);

            Assert.Equal("encryption succeeded", Run("ef", "file key", input, enc));
            Assert.Equal("decryption succeeded", Run("df", "file key", enc, dec));
            Assert.Equal(data, File.ReadAllBytes(dec));
        }

        [Fact]
        public void ErrorPaths_PrintTheirMessagesAndExitWithFailure()
        {
            string dir = TempDir();
            string input = Path.Combine(dir, "in.bin"), output = Path.Combine(dir, "out.bin");
            File.WriteAllText(input, "data");

            Assert.Equal("[error] input file not exist", Run(out int exitCode, "ef", "key", Path.Combine(dir, "none.bin"), output));
            Assert.Equal(1, exitCode);
            Assert.Equal("[error] path for output file not exist", Run(out exitCode, "df", "key", input, Path.Combine(dir, "none", "out.bin")));
            Assert.Equal(1, exitCode);
            Assert.Equal("", Run("ef", "", input, output));
            Assert.False(File.Exists(output));

            string enc = Run("e", "right key", Hangul);
            // A wrong key and non-Base64 input both end in the same generic message.
            Assert.Equal("<unknown exception occurred>", Run(out exitCode, "d", "wrong key", enc));
            Assert.Equal(1, exitCode);
            Assert.Equal("<unknown exception occurred>", Run("d", "right key", "not base64!"));
        }

        [Fact]
        public void Seed_MatchesRfc4269KnownAnswer_WithAndWithoutPadding()
        {
            byte[] key = new byte[16];
            byte[] plain = new byte[16];
            for (int i = 0; i < plain.Length; i++)
                plain[i] = (byte)i;
            // Known answer for an all-zero key with plaintext bytes 00 through 0F.
            byte[] expected = Convert.FromHexString("5EBAC6E0054E166819AFF1CC6D346CDB");

            byte[] padded = SEED.Encrypt(plain, key);
            // With padding, a full 16-byte block gains a whole padding block, giving 32 bytes.
            // Because the IV is zero, the first block equals the raw cipher output.
            Assert.Equal(32, padded.Length);
            Assert.Equal(expected, padded[..16]);
            Assert.Equal(plain, SEED.Decrypt(padded, key));

            // Without padding, the single block gains no bytes and equals the known answer
            // exactly.
            Assert.Equal(expected, SEED.Encrypt(plain, key, false));
            Assert.Equal(plain, SEED.Decrypt(expected, key, false));
        }

        [Fact]
        public void GeneralAndXor_DecryptRestoresText()
        {
            // "한글" is 6 UTF-8 bytes, so SEED fills the rest of its 16-byte key with zeros, and XOR
            // repeats the key every 6 bytes.
            Assert.Equal(Hangul, GENERAL.Decrypt(GENERAL.Encrypt(Hangul, "한글"), "한글"));
            Assert.Equal(Hangul, XOR.Decrypt(XOR.Encrypt(Hangul, "한글"), "한글"));
        }
    }
}
