/*
 * Checks RSA-signed firmware packages for the manager server in two places: when a signed
 * container is first unpacked, and again before a firmware folder is deployed.
 * ExtractAndVerifySignedTzupg unpacks an outer tar into a temporary staging folder. It then finds
 * one inner .tar with its matching *_signature file, verifies the signature against the configured
 * certificate, and unpacks the inner tar into the destination. Finally it stores copies of the tar
 * and its signature, plus the tar's SHA-256 hex hash, in a ".signed" subfolder.
 * ValidateBeforeDeploy looks for that subfolder under the HTTP root, checks the signature again
 * and compares a fresh hash with the stored one. Firmware without the stored hash file counts as
 * unsigned and passes.
 */
using Brimelio.Manager.Logging;
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Brimelio.Manager.Toolkit;
using Brimelio.Manager.Settings;

namespace Brimelio.Manager.Server.TC
{
    public static class FirmwareSignatureValidator
    {
        private const string SignedPayloadSubdir = ".signed";
        /// <summary>
        /// The signature file's name is the full tar file name with this suffix appended, so
        /// "fw.tar" is paired with "fw.tar_signature".
        /// </summary>
        private const string SignatureSuffix = "_signature";
        /// <summary>
        /// IsSignedFirmware treats the presence of this file as the marker of signed firmware, so
        /// its name must match what ExtractAndVerifySignedTzupg writes.
        /// </summary>
        private const string VerifiedTarHashFileName = "verified_tar_hash.txt";
        private const string CertNotConfiguredMessage = "Firmware signature certificate is not configured.";

        /// <summary>
        /// Decides only by whether the hash file exists under NxcHTTPRoot/fwName/.signed; the
        /// file's contents are not read here.
        /// </summary>
        public static bool IsSignedFirmware(string fwName)
        {
            if (fwName.IsEmpty())
            {
                return false;
            }

            string hashPath = Path.Combine(MgrSettings.Instance.NxcHTTPRoot, fwName, SignedPayloadSubdir, VerifiedTarHashFileName);
            return File.Exists(hashPath);
        }

        /// <summary>
        /// Returns true with an empty message both for unsigned firmware and for signed firmware
        /// that passes every check, so the result alone does not tell these apart. The signature is
        /// checked before the hash comparison.
        /// </summary>
        public static bool ValidateBeforeDeploy(string fwName, out string errorMessage)
        {
            errorMessage = string.Empty;

            if (!IsSignedFirmware(fwName))
            {
                return true;
            }

            string fwDir = Path.Combine(MgrSettings.Instance.NxcHTTPRoot, fwName);
            string signedDir = Path.Combine(fwDir, SignedPayloadSubdir);
            string hashPath = Path.Combine(signedDir, VerifiedTarHashFileName);
            if (!Directory.Exists(signedDir) || !File.Exists(hashPath))
            {
                errorMessage = "Signed firmware payload or hash file missing.";
                ServerLog.LogError("FirmwareSignatureValidator: {0}", errorMessage);
                return false;
            }

            string storedHash;
            try
            {
                // Trim lets a stored hash with a trailing newline or spaces still match, since the
                // comparison below is exact apart from letter case.
                storedHash = File.ReadAllText(hashPath).Trim();
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, false);
                errorMessage = "Failed to read stored firmware hash.";
                return false;
            }

            if (storedHash.IsEmpty())
            {
                errorMessage = "Stored firmware hash is empty.";
                return false;
            }

            string certPath = ResolveCertPath();
            if (certPath.IsEmpty())
            {
                errorMessage = CertNotConfiguredMessage;
                ServerLog.LogError("FirmwareSignatureValidator: {0}", errorMessage);
                return false;
            }

            // The search under signedDir is recursive and needs exactly one tar/signature pair;
            // any extra pair placed in the folder makes deployment fail.
            if (!TryGetSignedTarPayload(signedDir, out string tarPath, out string signaturePath, out string msg))
            {
                errorMessage = msg;
                ServerLog.LogError("FirmwareSignatureValidator: {0}", errorMessage);
                return false;
            }

            if (!VerifySignature(tarPath, signaturePath, certPath, out string verifyMsg))
            {
                errorMessage = verifyMsg;
                ServerLog.LogError("FirmwareSignatureValidator: {0}", errorMessage);
                return false;
            }

            // The hash ties the deployed tar to the one verified at extraction. A different tar
            // carrying its own valid signature would pass VerifySignature but fail here. The
            // comparison ignores case, so a stored "AB12..." matches a computed "ab12...".
            string currentHash = ComputeSha256Hex(tarPath);
            if (!currentHash.Equals(storedHash, StringComparison.OrdinalIgnoreCase))
            {
                errorMessage = "Signed firmware hash mismatch: expected " + storedHash + ", got " + currentHash + ".";
                ServerLog.LogError("FirmwareSignatureValidator: {0}", errorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The certificate is resolved first, so nothing is unpacked when none is configured.
        /// verifiedTarHash is set once the signature passes, so it can hold a value even when a
        /// later step returns false; only a true result means the payload was fully written.
        /// </summary>
        public static bool ExtractAndVerifySignedTzupg(string tzupgPath, string dstPath, out string msg, out string verifiedTarHash)
        {
            msg = string.Empty;
            verifiedTarHash = string.Empty;

            string certPath = ResolveCertPath();
            if (certPath.IsEmpty())
            {
                msg = CertNotConfiguredMessage;
                ServerLog.LogError("FirmwareSignatureValidator::ExtractAndVerifySignedTzupg: {0}", msg);
                return false;
            }

            // GetRandomFileName gives a fresh folder name under the temp path; an existing folder
            // with that name is removed first so no old files mix with the staged ones.
            string staging = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                if (Directory.Exists(staging))
                {
                    Directory.Delete(staging, true);
                }

                Directory.CreateDirectory(staging);

                using (var outerTar = new TarGzArchive(tzupgPath))
                {
                    // Either a plain tar or a gzip-compressed one is accepted; the container is
                    // rejected only when it is neither.
                    if (!outerTar.IsTar && !outerTar.IsGZip)
                    {
                        msg = "Invalid signed firmware container: not a valid tar archive.";
                        ServerLog.LogError("FirmwareSignatureValidator::ExtractAndVerifySignedTzupg: {0}", msg);
                        return false;
                    }

                    if (!outerTar.ExtractTo(staging))
                    {
                        msg = "Failed to unpack signed firmware container.";
                        ServerLog.LogError("FirmwareSignatureValidator::ExtractAndVerifySignedTzupg: {0}", msg);
                        return false;
                    }
                }

                string innerTarPath;
                string signaturePath;

                if (!TryGetSignedTarPayload(staging, out innerTarPath, out signaturePath, out msg))
                {
                    ServerLog.LogError("FirmwareSignatureValidator::ExtractAndVerifySignedTzupg: Failed to find signed tar payload: {0}", msg);
                    return false;
                }

                if (!VerifySignature(innerTarPath, signaturePath, certPath, out msg))
                {
                    ServerLog.LogError("FirmwareSignatureValidator::ExtractAndVerifySignedTzupg: Signature verification failed: {0}", msg);
                    return false;
                }

                // The hash has to be taken now, from the staged inner tar, because the staging
                // folder is deleted in the finally block.
                verifiedTarHash = ComputeSha256Hex(innerTarPath);

                using (var innerTar = new TarGzArchive(innerTarPath))
                {
                    if (!innerTar.IsTar && !innerTar.IsGZip)
                    {
                        msg = "Invalid inner tar in signed firmware.";
                        ServerLog.LogError("FirmwareSignatureValidator::ExtractAndVerifySignedTzupg: {0}", msg);
                        return false;
                    }

                    // The payload is unpacked straight into dstPath, and that folder is not
                    // cleared first.
                    if (!innerTar.ExtractTo(dstPath))
                    {
                        msg = "Failed to unpack signed firmware payload.";
                        ServerLog.LogError("FirmwareSignatureValidator::ExtractAndVerifySignedTzupg: {0}", msg);
                        return false;
                    }
                }

                // This produces the dstPath/.signed layout that ValidateBeforeDeploy later looks
                // for under NxcHTTPRoot/fwName.
                string signedDir = Path.Combine(dstPath, SignedPayloadSubdir);
                Directory.CreateDirectory(signedDir);

                string signedTarPath = Path.Combine(signedDir, Path.GetFileName(innerTarPath));
                string signedSignaturePath = Path.Combine(signedDir, Path.GetFileName(signaturePath));

                // File.Copy without overwrite throws if a file with the same name already exists
                // in .signed. The catch below turns that into a false result.
                File.Copy(innerTarPath, signedTarPath);
                File.Copy(signaturePath, signedSignaturePath);
                // The hash file is written last, so it exists only after both copies have
                // succeeded.
                File.WriteAllText(Path.Combine(signedDir, VerifiedTarHashFileName), verifiedTarHash);

                ServerLog.LogMessage("FirmwareSignatureValidator::ExtractAndVerifySignedTzupg: Successfully extracted and verified signed firmware from '{0}' to '{1}'", tzupgPath, dstPath);
                
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from unpacking, copying or writing becomes a false result with the
                // exception message appended.
                ServerLog.LogException(ex, false);
                msg = "Failed to process signed firmware package: " + ex.Message;
                return false;
            }
            finally
            {
                // The staging folder is removed on every exit path, early returns included. A
                // failed delete is only logged and does not change the result.
                try
                {
                    if (Directory.Exists(staging))
                    {
                        Directory.Delete(staging, true);
                    }
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, false);
                }
            }
        }

        /// <summary>
        /// A relative setting is resolved against the process's current directory. An unset value,
        /// a missing file and an invalid path all give an empty string, which callers report as
        /// "not configured".
        /// </summary>
        private static string ResolveCertPath()
        {
            string certPath = MgrSettings.Instance.GetFirmwareSignatureCertPath();
            if (certPath.IsEmpty())
            {
                return string.Empty;
            }

            try
            {
                string fullPath = Path.GetFullPath(certPath);
                if (File.Exists(fullPath))
                {
                    return fullPath;
                }

                ServerLog.LogWarning("FirmwareSignatureValidator::ResolveCertPath: Certificate file not found at '{0}'", fullPath);
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, "FirmwareSignatureValidator::ResolveCertPath");
            }

            return string.Empty;
        }

        /// <summary>
        /// The out values are filled from each matching pair in turn. When several pairs match,
        /// they still hold the last one even though the method returns false.
        /// </summary>
        private static bool TryGetSignedTarPayload(string dir, out string tarPath, out string signaturePath, out string msg)
        {
            tarPath = string.Empty;
            signaturePath = string.Empty;
            msg = string.Empty;

            if (!Directory.Exists(dir))
            {
                msg = "Directory not found: " + dir;
                return false;
            }

            string[] signatureFiles = Directory.GetFiles(dir, "*" + SignatureSuffix, SearchOption.AllDirectories);
            Array.Sort(signatureFiles, StringComparer.OrdinalIgnoreCase);

            int payloadCount = 0;

            foreach (string sigPath in signatureFiles)
            {
                // Example: "/s/fw.tar_signature" becomes "/s/fw.tar". Signatures whose stripped
                // name does not end in .tar, or whose tar file is missing, are skipped and not
                // counted.
                string candidatePath = sigPath.Substring(0, sigPath.Length - SignatureSuffix.Length);
                if (!candidatePath.EndsWith(".tar", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (!File.Exists(candidatePath))
                {
                    continue;
                }

                payloadCount++;
                tarPath = candidatePath;
                signaturePath = sigPath;
            }

            // Exactly one pair is required. Zero pairs and more than one pair fail with different
            // messages.
            if (payloadCount == 1)
            {
                return true;
            }

            if (payloadCount > 1)
            {
                msg = "Signed firmware package contains multiple tar/signature payload pairs. Exactly one payload is required.";
                return false;
            }

            msg = "Signed firmware package must contain one inner .tar file and its matching *_signature file.";
            return false;
        }

        /// <summary>
        /// Verifies an RSA PKCS#1 v1.5 signature over the SHA-256 of the whole tar, streamed from
        /// disk. The signature file is read as raw bytes, not as base64 text. Errors such as an
        /// unreadable file or a bad certificate become false with a message.
        /// </summary>
        private static bool VerifySignature(string tarPath, string signaturePath, string certPath, out string msg)
        {
            msg = string.Empty;

            try
            {
                byte[] signature = File.ReadAllBytes(signaturePath);

                using (X509Certificate2 cert = LoadCertificateFromPath(certPath))
                using (RSA rsa = cert.GetRSAPublicKey())
                using (FileStream fs = File.OpenRead(tarPath))
                {
                    // GetRSAPublicKey returns null when the certificate's key is not RSA, for
                    // example an ECDSA key. A null resource in a using statement is simply not
                    // disposed.
                    if (rsa == null)
                    {
                        msg = "Certificate does not contain an RSA public key.";
                        return false;
                    }

                    bool ok = rsa.VerifyData(fs, signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
                    if (!ok)
                    {
                        msg = "Firmware signature is invalid for " + Path.GetFileName(tarPath) + ".";
                    }

                    return ok;
                }
            }
            catch (Exception ex)
            {
                ServerLog.LogException(ex, false);
                msg = "Verification failed: " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// First tries the X509Certificate2 file constructor. If that throws, it falls back to
        /// parsing the text: the base64 between the first BEGIN and first END markers is taken,
        /// whitespace and line breaks are removed, and the result is decoded to DER bytes. A
        /// failure of the fallback is logged and rethrown to VerifySignature.
        /// </summary>
        private static X509Certificate2 LoadCertificateFromPath(string certPath)
        {
            try
            {
                return new X509Certificate2(certPath);
            }
            catch (Exception)
            {
                try
                {
                    string pem = File.ReadAllText(certPath);
                    const string pemBegin = "-----BEGIN CERTIFICATE-----";
                    const string pemEnd = "-----END CERTIFICATE-----";

                    int begin = pem.IndexOf(pemBegin, StringComparison.Ordinal);
                    int end = pem.IndexOf(pemEnd, StringComparison.Ordinal);
                    // The check end <= begin also rejects a file whose END marker comes before its
                    // BEGIN marker.
                    if (begin < 0 || end <= begin)
                    {
                        throw new InvalidOperationException("Certificate file does not contain a valid PEM certificate block: " + certPath);
                    }

                    int contentStart = begin + pemBegin.Length;
                    string base64 = new string(pem.Substring(contentStart, end - contentStart)
                        .Where(c => !char.IsWhiteSpace(c))
                        .ToArray());

                    byte[] certBytes = Convert.FromBase64String(base64);
                    return new X509Certificate2(certBytes);
                }
                catch (Exception ex)
                {
                    ServerLog.LogException(ex, "FirmwareSignatureValidator::LoadCertificateFromPath: Failed to load certificate");
                    throw;
                }
            }
        }

        /// <summary>
        /// Produces 64 lowercase hex characters. For example, the bytes 0xAB 0x01 become "AB-01"
        /// from BitConverter, then "ab01".
        /// </summary>
        private static string ComputeSha256Hex(string filePath)
        {
            using (SHA256 sha = SHA256.Create())
            using (FileStream fs = File.OpenRead(filePath))
            {
                byte[] hash = sha.ComputeHash(fs);
                return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
            }
        }
    }
}
