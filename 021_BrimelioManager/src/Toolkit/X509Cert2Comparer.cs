using System;
using System.Collections.Generic;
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

            // A certificate sorts ahead of the one that issued it. Only direct issuer and subject
            // pairs are related; any other pair falls back to subject order.
            if( x.Issuer.Equals( y.Subject ) ) { return -1; }
            if( y.Issuer.Equals( x.Subject ) ) { return 1; }

            // Subject order uses culture-sensitive CompareTo, while the issuer match above uses
            // ordinal Equals.
            return x.Subject.CompareTo( y.Subject );
        }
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
            // it issued.
            if( x.Issuer.Equals( y.Subject ) ) { return 1; }
            if( y.Issuer.Equals( x.Subject ) ) { return -1; }

            return x.Subject.CompareTo( y.Subject );
        }
    }
}
