using System;
using System.Runtime.InteropServices;

namespace JupiterPro
{
    //
    // Represents an EC2Xades DLL.
    // 
    public class EC2Xades
    {
        // DLL interface
        [DllImport("EC2XadesDll.dll")]
        private static extern void EC2XadesDLL();
        /// <summary>
        /// All entry points use the default marshalling: strings go as ANSI char pointers and bool
        /// as a 4-byte BOOL. The native exports must match this.
        /// </summary>
        [DllImport("EC2XadesDll.dll")]
        private static extern void EC2XadesCloseDLL();
        [DllImport("EC2XadesDll.dll")]
        private static extern bool SetSignatureFileDLL(Int16 nMode, string szData);
        [DllImport("EC2XadesDll.dll")]
        private static extern bool SetXMLToSignDLL(Int16 nMode, string szReferenceURI, string szData);
        [DllImport("EC2XadesDll.dll")]
        private static extern bool SetFileToSignDLL(Int16 nMode, string szReferenceURI, string szData);
        [DllImport("EC2XadesDll.dll")]
        private static extern bool SignDLL(Int16 nMode);
        [DllImport("EC2XadesDll.dll")]
        private static extern bool SignXadesTDLL(Int16 nMode, string szData, string szServer, string szLogin, string szPassword);
        [DllImport("EC2XadesDll.dll")]
        private static extern string GetSignedDLL();
        [DllImport("EC2XadesDll.dll")]
        private static extern string GetBase64SignedDLL();
        [DllImport("EC2XadesDll.dll")]
        private static extern bool SetXMLToVerifyDLL(Int16 nMode, string szURIorData);
        [DllImport("EC2XadesDll.dll")]
        private static extern Int16 GetNumberOfSignaturesDLL();
        [DllImport("EC2XadesDll.dll")]
        private static extern bool VerifySignatureDLL(Int16 nNumber);
        [DllImport("EC2XadesDll.dll")]
        private static extern bool VerifyCertificateExDLL(Int16 nNumber, string szDate, bool bInstallCRl, bool bCheckOCSP, Int32 nLimit, out Int16 nCheckCerts);
        [DllImport("EC2XadesDll.dll")]
        private static extern string GetCertificateDLL(Int16 nNumber);
        [DllImport("EC2XadesDll.dll")]
        private static extern uint GetErrorCodeDLL();
        [DllImport("EC2XadesDll.dll")]
        private static extern string GetErrorDescriptionDLL();
        [DllImport("EC2XadesDll.dll")]
        private static extern bool SetCertificateSHA1DLL(string szCertSHA1);
        [DllImport("EC2XadesDll.dll")]
        private static extern bool InstallCRLDLL(Int16 nMode, string szCRL);
        [DllImport("EC2XadesDll.dll")]
        private static extern bool SetCertificateDatabaseDLL(string szDBConnectionString, string szDBUsername, string szDBPassword);
        [DllImport("EC2XadesDll.dll")]
        private static extern bool LogAllOperationsDLL(string szLogFileName);
[DllImport("EC2XadesDll.dll")]
        private static extern bool SetFileContentDLL(Int16 nMode, string szReferenceURI, string szData);
        [DllImport("EC2XadesDll.dll")]
                private static extern bool SetOCSPAddressDLL(Int16 nMode, string szCertificate, string szOCSPAddress);
        [DllImport("EC2XadesDll.dll")]
                        private static extern bool SignXadesXLDLL(Int16 nMode, string szData);
        [DllImport("EC2XadesDll.dll")]
                private static extern bool SignXadesADLL(Int16 nMode, string szData, string szServer, string szLogin, string szPassword);

       /// <summary>
       /// Construction calls the native initializer, so each instance depends on native state being
       /// set up before any other call.
       /// </summary>
       public EC2Xades()
        {
            EC2XadesDLL();
        }

        /// <summary>
        /// The finalizer releases the native side at a point chosen by the garbage collector. It
        /// runs on the finalizer thread, and there is no explicit close method.
        /// </summary>
        ~EC2Xades()
        {
            EC2XadesCloseDLL();
        }

        //
        // Reads input file
        //
        public bool SetSignatureFile(Int16 nMode, string szData)
        {
            return SetSignatureFileDLL(nMode, szData);
        }

        //
        // Sets data to sign. Different modes exists for unicode/file input
        // 
        public bool SetXMLToSign(Int16 nMode, string szReferenceURI, string szData)
        {
            return SetXMLToSignDLL(nMode, szReferenceURI, szData);
        }

        //
        // Sets data to sign. Different modes exists for unicode/file input
        // 
        public bool SetFileToSign(Int16 nMode, string szReferenceURI, string szData)
        {
            return SetFileToSignDLL(nMode, szReferenceURI, szData);
        }

        //
        // Main function - Signs all data previously set to sign.
        //
        public bool Sign(Int16 nMode)
        {
            return SignDLL(nMode);
        }

        //
        // Main function - Signs all data previously set to sign.
        //
        public bool SignXadesT(Int16 nMode, string szData, string szServer, string szLogin, string szPassword)
        {
            return SignXadesTDLL(nMode, szData, szServer,szLogin, szPassword);
        }

        //
        // Get signed XML as string
        //
        public string GetSigned()
        {
            return GetSignedDLL();
        }

        //
        // Get signed Base64 as string
        //
        public string GetBase64Signed()
        {
            return GetBase64SignedDLL();
        }

        //
        // Reads XML to perform Verification of signatures. Different modes exists for unicode/file input
        //
        public bool SetXMLToVerify(Int16 nMode, string szURIorData)
        {
            return SetXMLToVerifyDLL(nMode, szURIorData);
        }

        //
        // Gets number of signatures
        //
        public Int16 GetNumberOfSignatures()
        {
            return GetNumberOfSignaturesDLL();
        }

        //
        // Verifies signature - Checks reference URIs, refereneces digest and signature itself
        //
        public bool VerifySignature(Int16 nNumber)
        {
            return VerifySignatureDLL(nNumber);
        }
        
        //
        // Verify certificate - Checks CRL, OCSP and validation period
        //
        public bool VerifyCertificateEx(Int16 nNumber, string szDate, bool bInstallCRl, bool bCheckOCSP, Int32 nLimit, out Int16 nCheckCerts)
        {
            return VerifyCertificateExDLL(nNumber, szDate, bInstallCRl, bCheckOCSP, nLimit, out nCheckCerts);
        }        
        
        /// <summary>
        /// Returns the certificate of the signature selected by nNumber, as a string from the
        /// native side.
        /// </summary>
        public string GetCertificate(Int16 nNumber)
        {
            return GetCertificateDLL(nNumber);
        }

        //
        // Gets error code from latest performed operation
        //
        public uint GetErrorCode()
        {
            return GetErrorCodeDLL();

        }
        
        //
        // Gets error description from latest performed operation
        //
        public string GetErrorDescription()
        {
            return GetErrorDescriptionDLL();
        }

        //
        // SeSets SHA1 hash of signer certificate 
        //
        public bool SetCertificateSHA1(string szCertSHA1)
        {
            return SetCertificateSHA1DLL(szCertSHA1);
        }
        
        //
        // Install CRL 
        //
        public bool InstallCRL(Int16 nMode, string szCRL)
        {
            return InstallCRLDLL(nMode, szCRL);
        }
        
        //
        // Sets certificate database
        //
        public bool SetCertificateDatabase(string szDBConnectionString, string szDBUsername, string szDBPassword)
        {
            return SetCertificateDatabaseDLL(szDBConnectionString, szDBUsername, szDBPassword);
        }

        //
        // Set log file name - When set logs all performed operations
        //
        public bool LogAllOperations(string szLogFileName)
        {
            return LogAllOperationsDLL(szLogFileName);
        }

        //
        // Sets file content
        //
        public bool SetFileContent(Int16 nMode, string szReferenceURI, string szData)
        {
            return SetFileContentDLL(nMode, szReferenceURI, szData);
        }
        
        //
        // Sets custom OCSP address for certificate included in xml signature. Optionally sets custom OCSP address for certificate specified in second parameter
        //
        public bool SetOCSPAddress(Int16 nMode, string szCertificate, string szOCSPAddress)
        {
            return SetOCSPAddressDLL(nMode, szCertificate, szOCSPAddress);
        }

        //
        // Adds xades-XL attributes to xml 
        //
        public bool SignXadesXL(Int16 nMode, string szData)
        {
            return SignXadesXLDLL(nMode, szData);
        }

        //
        // Adds xades-A attributes to xml 
        //
        public bool SignXadesA(Int16 nMode, string szData, string szServer, string szLogin, string szPassword)
        {
            return SignXadesADLL(nMode, szData, szServer, szLogin, szPassword);
        }

}
}
