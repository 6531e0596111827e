/*
 * Names three kinds of PEM content: a certificate, an RSA private key and a CNG private key. They
 * take the values 0, 1 and 2 in declaration order.
 */
using System.IO.Compression;

using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Pkcs;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.IO;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.OpenSsl;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Brimelio.Manager.Toolkit
{
    public enum PemStringType
    {
        /// <summary>
        /// Because its value is zero, Certificate is what an unset PemStringType holds.
        /// </summary>
        Certificate,
        RsaPrivateKey,
        CngPrivateKey,
    }
}
