using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace Brimelio.Manager.Toolkit
{
    /// <summary>
    /// This class provides an IComparer implementation for x509 certs based on the certificate's issuer and subject properties. This implementation
    /// will build a tree where the root of the tree is issued by itself (ie. subject is equal to issuer) and each branch from that root represents a
    /// child which is issued and signed by the parent. The leaf elements of the tree are those certificates that are issued by a certificate in the tree
    /// but which do not issue any certificated in the list being sorted.
    /// </summary>
    public class X509Cert2ChainComparer : IComparer<X509Certificate2>
    {
        public Int32 Compare(X509Certificate2 x, X509Certificate2 y)
        {
            // Compare if both references are the same (or are null)...
            if( x == y ) { return 0; }
            // Null sorts before any certificate.
            if( x == null ) { return -1; }
            if( y == null ) { return 1; }

            // Leaf-to-root order by ChainLevel: leaves before the CA certificates that issue them,
            // those before their self-signed roots; certificates of one level fall back to subject
            // order.
            int byLevel = ChainLevel( x ).CompareTo( ChainLevel( y ) );
            if( byLevel != 0 ) { return byLevel; }

            // Subject order uses culture-sensitive CompareTo, while ChainLevel's self-signed test
            // uses ordinal Equals.
            return x.Subject.CompareTo( y.Subject );
        }

        /// <summary>
        /// 0 for an end-entity certificate, 1 for a CA certificate issued by another, 2 for a
        /// self-signed one. A level of its own for each certificate keeps the order transitive,
        /// which pairwise issuer checks did not (a leaf and its root are no direct pair).
        /// </summary>
        internal static int ChainLevel( X509Certificate2 cert ) => cert.Issuer.Equals( cert.Subject ) ? 2
            : cert.Extensions.OfType<X509BasicConstraintsExtension>().Any( b => b.CertificateAuthority ) ? 1 : 0;
    }

    /// <summary>
    /// This class provides an IComparer implementation for x509 certs based on the certificate's issuer and subject properties. This implementation
    /// will build a tree where the root of the tree is issued by itself (ie. subject is equal to issuer) and each branch from a leaf represents a
    /// an issuer of that child.
    /// </summary>
    public class X509Cert2TreeSorter : IComparer<X509Certificate2>
    {
        public Int32 Compare(X509Certificate2 x, X509Certificate2 y)
        {
            // Compare if both references are the same (or are null)...
            if( x == y ) { return 0; }
            if( x == null ) { return -1; }
            if( y == null ) { return 1; }

            // This is the reverse of the chain comparer: an issuer sorts ahead of the certificates
            // it issued, giving root-first order.
            int byLevel = X509Cert2ChainComparer.ChainLevel( y ).CompareTo( X509Cert2ChainComparer.ChainLevel( x ) );
            if( byLevel != 0 ) { return byLevel; }

            return x.Subject.CompareTo( y.Subject );
        }
    }
}
