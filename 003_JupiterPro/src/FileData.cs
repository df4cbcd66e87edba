/*
 * Reads and writes a container file made of a plain preamble of NUL-terminated ASCII strings, a
 * stored file hash, an XML public header and an encrypted XML body. LoadPlain checks the preamble
 * against the expected family, year and type strings and reads the stored hash. It then hashes
 * everything after that hash through a HashingReader, compares the two, and rewinds to where the
 * encrypted part starts. LoadEncrypted must follow LoadPlain on the same object, because it reuses
 * the open stream fs, the provider context cc, encStartPos and IsPasswordProtected; it derives a
 * Triple DES key and parses the decrypted XML into the public fields. Save writes the same layout,
 * reserving the hash slot and filling it once the hashed tail is written, so a saved file passes
 * LoadPlain's hash check.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using Elfin.Crypto.Classes;
using Elfin.Crypto.Structs;
using Elfin.Crypto.Streams;

namespace JupiterPro
{
	/// <summary>
	/// Zdolność przetwarzania plików rozliczeń programu Jupiter.
	/// UWAGA :
	/// Klasa wymaga zewnętrznej inicjacji załadowania providera
	/// wywołując - przed użyciem pierwszej metody tej klasy:
	/// - albo jakąś wersje LoadPlain (na przykład LoadPlain(FilePath, YearContext, TrybContext);
	/// - albo Save(FilePath, password).
	/// </summary>
	public class FileData:IDisposable
	{
		//
		// Pola :
		//
		public string ProductFamily;
        /// <summary>
        /// Read from the file and required to equal the YearContext passed to LoadPlain; Save
        /// writes it back as the second NUL-terminated string.
        /// </summary>
        public string ProductSubname;
		/// <summary>
		/// Third preamble string; LoadPlain requires it to equal TrybContext.
		/// </summary>
		public string FileType;
		/// <summary>
		/// Only 1 is accepted on load, and Save always writes 1.
		/// </summary>
		public byte FormatVersion;
		/// <summary>
		/// Algorithm id stored big-endian in the file and cast to Algorithm when hashing; LoadPlain
		/// rejects 0.
		/// </summary>
		public uint FileHashAlgorithm;
		/// <summary>
		/// Byte length of the stored hash; it must equal the size the provider reports for
		/// FileHashAlgorithm.
		/// </summary>
		public uint FileHashSize;
        /// <summary>
        /// Hash as stored in the file; it covers every byte after itself, from the public header
        /// size to the end of the encrypted part.
        /// </summary>
        public byte[] FileHash;
        /// <summary>
        /// Hash computed while loading and compared with FileHash; after Save both refer to the
        /// same array.
        /// </summary>
        public byte[] CalculatedFileHash;
		/// <summary>
		/// Length in bytes of the serialized public header XML, which follows this value directly
		/// in the hashed part.
		/// </summary>
		public uint PublicHeaderSize;
		/// <summary>
		/// Unencrypted XML whose values LoadPlain copies into the fields below; Save reuses it
		/// unless it is null or its password flag no longer matches the password given.
		/// </summary>
		public XmlDocument PublicHeader;
		public string FullProductName;
		public string ProductVersion;
		public string InterfaceVersion;
		public string MotorVersion;
		public string ScriptVersion;
		public string ScriptName;
        public string ScriptWizzard;
		/// <summary>
		/// Chooses which phrase the encryption key is derived from; loaded from the Password
		/// attribute and set by Save from whether a password was given.
		/// </summary>
		public bool IsPasswordProtected;
		/// <summary>
		/// NUL-terminated ASCII string at the start of the decrypted data; on load it must equal
		/// the family string followed by YearContext.
		/// </summary>
		public string EncryptedPrefix;
		/// <summary>
		/// Length of the optional blob that follows the prefix inside the encrypted part; 0 means
		/// no blob.
		/// </summary>
		public uint EncryptedAdditionalDataSize;
		public byte[] EncryptedAdditionalData;
		/// <summary>
		/// Whole decrypted XML document with root Data; when it is non-null Save writes it
		/// unchanged, so the Podatnik and Platnik fields only shape output for a document built
		/// from scratch.
		/// </summary>
		public XmlDocument AllData;
		/// <summary>
		/// Data/InternalHeader node of AllData after loading; when Save builds a new document, a
		/// non-null value is deep-copied instead of being rebuilt from the fields.
		/// </summary>
		public XmlElement InternalHeader;
        public string PodatnikImie;
        public string PodatnikNazwisko;
		public string PodatnikNIP;
        public string PodatnikNazwa;
		public string PodatnikPESEL;
        /// <summary>
        /// Only consulted by Save: the value "P" writes a PESEL element for Podatnik, anything else
        /// a NIP element; LoadEncrypted never sets it.
        /// </summary>
        public string Podatnik_IDP;
        public string PodatnikRodzaj;

        public string PlatnikRodzaj;
        public string PlatnikNazwa;
        public string PlatnikImie;
        public string PlatnikNazwisko;
        public string PlatnikNIP;
        public string PlatnikPESEL;
        /// <summary>
        /// Plays the same role for Platnik as Podatnik_IDP does for Podatnik.
        /// </summary>
        public string Platnik_IDP;

        public string OkresOd;
        public string OkresDo;

        /// <summary>
        /// Along with Export and Edeklaracje, holds the matching element of AllData after loading;
        /// Save imports all three into a new Data document when AllData is null.
        /// </summary>
        public XmlElement rozl;
        public XmlElement Export;
        public XmlElement Edeklaracje;
		//
		// Składowe Serwisowe :
		//
		protected FileStream fs;
		/// <summary>
		/// Provider context created by LoadPlain only if none exists, or replaced by Save, and used
		/// for every Hash and Key.
		/// </summary>
		protected Context cc;
		/// <summary>
		/// Offset in fs just after the public header, where the encrypted part begins.
		/// </summary>
		protected long encStartPos;

		// Długość klucza 192 bity (w starszym słowie flag).
		protected const Key.KeyFlags KeyFlags3DES192=(Key.KeyFlags)(192<<16);
		//
		// Metody :
		//
        /// <summary>
        /// Czyści zawartość klasy.
        /// </summary>
		public void Clear()
		{
			// Resets every parsed and user-set field so one instance can be reloaded; LoadPlain
			// calls it first, so values from an earlier load never carry over into a new one.
			ProductFamily=null;
            ProductSubname=null;
            FileType=null;
			FormatVersion=0;
			FileHashAlgorithm=0;
			FileHashSize=0;
			FileHash=null;
			CalculatedFileHash=null;
			PublicHeaderSize=0;
			PublicHeader=null;
			EncryptedPrefix=null;
			EncryptedAdditionalDataSize=0;
			EncryptedAdditionalData=null;
			AllData=null;
			FullProductName=null;
			ProductVersion=null;
			InterfaceVersion=null;
			MotorVersion=null;
			ScriptVersion=null;
			ScriptName=null;
            ScriptWizzard=null;
			IsPasswordProtected=false;
			InternalHeader=null;
            PodatnikImie=null;
            PodatnikNazwisko=null;
			PodatnikNIP=null;
            PodatnikNazwa=null;
			PodatnikPESEL=null;
            PodatnikRodzaj=null;
            Podatnik_IDP=null;

            PlatnikNazwa=null;
            PlatnikImie=null;
            PlatnikNazwisko=null;
            PlatnikNIP=null;
            PlatnikPESEL=null;
            PlatnikRodzaj=null;
            Platnik_IDP=null;

            OkresOd=null;
            OkresDo=null;
            rozl=null;
            Export=null;
            Edeklaracje=null;
			cc=null;
			// Ends by releasing the open file stream, so a reset never leaves a file handle
			// behind.
			Close();
		}

        public FileData()
		{
			// Starts from the same all-null state that Clear produces.
			Clear();
		}

		~FileData()
		{
			// Releases the context and file if the owner never called Dispose or Close.
			Close();
		}

        /// <summary>
        /// Zamyka otwarte pliki i skojarzone obiekty.
        /// </summary>
		public void Close()
		{
			// Each resource is nulled after release, so repeated calls from Clear, Dispose and the
			// finalizer do nothing the second time.
			if( cc!=null )
				cc.Dispose();
			cc=null;
			if( fs!=null )
				fs.Close();
			fs=null;
		}

        /// <summary>
        /// Realizuje IDisposable : tak naprawde jedynie woła Close().
        /// </summary>
		public void Dispose()
		{
			Close();
		}

        /// <summary>
        /// Porównuje dwie tablice bajtów.
        /// </summary>
        /// <param name="arr1">Tablica 1</param>
        /// <param name="arr2">Tablica 2</param>
        /// <returns>true gdy tablice zawierają dokładnie te same dane. false w przeciywnym wypadku.</returns>
		protected bool EqualByteArrays(byte[] arr1, byte[] arr2)
		{
			// Arrays of different lengths differ at once; otherwise bytes are compared in order
			// and the first mismatch ends the loop. Both arguments must be non-null.
			if( arr1.Length!=arr2.Length )
				return false;
			for( int i=0; i<arr1.Length; i++ )
			{
				if( arr1[i]!=arr2[i] )
					return false;
			}
			return true;
		}

        /// <summary>
        /// Odczytuje wartość 32- bitową w formacie big endian.
        /// </summary>
        /// <param name="s">Strumień.</param>
        /// <param name="val">Wynik.</param>
        /// <returns>true gdy udało się odczytać 32 bity ze strumienia. false w przeciwnym wypadku.</returns>
		protected bool ReadInt(Stream s, ref uint val)
		{
			byte[] buff = new byte[4];
			// A short read, including end of stream, fails instead of returning a partial value;
			// val is untouched in that case.
			if( s.Read( buff, 0, 4 )!=4 )
				return false;
			val=0;
			for( int i=0; i<4; i++ )
			{
				// Most significant byte first: bytes 00 00 01 02 shift in to give 0x102, that is
				// 258.
				val<<=8;
				val+=buff[i];
			}
			return true;
		}

        /// <summary>
        /// Zapisuje wartość 32- bitową w formacie big endian.
        /// </summary>
        /// <param name="s">Strumień.</param>
        /// <param name="val">Dana.</param>
		protected void WriteInt(Stream s, uint val)
		{
			byte[] buff = new byte[4];
			// Fills the buffer from the end, so 258 becomes 00 00 01 02, the inverse of ReadInt.
			for( int i=0; i<4; i++ )
			{
				buff[3-i]=(byte) ( val & 0xFF);
				val>>=8;
			}
			s.Write( buff, 0, 4 );
		}

		/// <summary>
		/// Prosta metoda - zwraca mniejszy z int-ów.
		/// </summary>
		protected int min(int a1, int a2)
		{
			if (a1<a2)
				return a1;
			return a2;
		}

		/// <summary>
		/// Prosta metoda - zwraca większy z int-ów.
		/// </summary>
		protected int max(int a1, int a2)
		{
			if (a1>a2)
				return a1;
			return a2;
		}

        /// <summary>
        /// Konwertuje tablicę bajtów na napis.
        /// Bajty szesnastkowo, po spacji.
        /// </summary>
        /// <param name="buff">Tablica bajtów.</param>
        /// <returns>Napis.</returns>
		protected string BytesToStr(byte[] buff)
		{
			// Each byte takes three characters, two hex digits and a space, so the capacity is
			// exact; bytes 0xAB and 0x01 give "AB 01" once the trailing space is removed.
			StringBuilder bld=new StringBuilder(buff.Length*3);
			for( int i=0; i<buff.Length; i++ )
			{
				bld.AppendFormat("{0:X2} ",buff[i]);
			}
			// Drops the final space. The array must hold at least one byte: for an empty one the
			// start index is -1 and Remove throws ArgumentOutOfRangeException.
			bld.Remove( bld.Length-1, 1 );
			return bld.ToString();
		}

        /// <summary>
        /// Ładuje tylko część niezaszyfrowaną.
        /// </summary>
        /// <param name="FilePath">Ściażka do pliku.</param>
        /// <param name="YearContext">Rok</param>
        /// <param name="TrybContext">Typ</param>
        /// <returns>Czy OK ?</returns>
		public bool LoadPlain(string FilePath, string YearContext, string TrybContext)
		{
			// Returns false rather than throwing on format errors; exceptions from opening the
			// file or creating the crypto objects still reach the caller.
			return LoadPlain(FilePath,false,YearContext,TrybContext);
		}

        /// <summary>
        /// Ładuje tylko część niezaszyfrowaną.
        /// </summary>
        /// <param name="FilePath">Ściażka do pliku.</param>
        /// <param name="doThrow">Czy rekacja na wyjątki (true) lub zwracany kod błędu (false).</param>
        /// <param name="YearContext">Rok</param>
        /// <param name="TrybContext">Typ</param>
        /// <returns>Czy OK ?</returns>
		public bool LoadPlain(string FilePath, bool doThrow, string YearContext, string TrybContext)
		{
			// Uses the enhanced provider with RSA_FULL, the same default as Save, so hash sizes
			// agree between saving and loading.
			return LoadPlain( FilePath,doThrow,WinAPI.MS_ENHANCED_PROV,Context.ProviderType.RSA_FULL,YearContext,TrybContext);
		}

        /// <summary>
        /// Ładuje tylko część niezaszyfrowaną.
        /// </summary>
        /// <param name="FilePath">Ściażka do pliku.</param>
        /// <param name="doThrow">Czy rekacja na wyjątki (true) lub zwracany kod błędu (false).</param>
        /// <param name="provider">Provider.</param>
        /// <param name="type">Typ Providera.</param>
        /// <param name="YearContext">Rok</param>
        /// <param name="TrybContext">Typ</param>
        /// <returns>Czy OK ?</returns>
		public bool LoadPlain(string FilePath, bool doThrow, string provider, Context.ProviderType type, string YearContext, string TrybContext)
		{
			// Starts from a cleared instance; every early failure below closes fs and nulls it
			// before throwing or returning false, so no partial load keeps the file open.
			Clear();

			ASCIIEncoding asc_enc = new ASCIIEncoding();
			UnicodeEncoding uni_enc = new UnicodeEncoding( false, false );

			// A missing or locked file throws here whatever doThrow says, since this call is not
			// guarded.
			fs=new FileStream( FilePath, FileMode.Open );

			// PRODUCT FAMILY
			string ExpectedProductFamily="Jupiter";
			// Expected bytes are the ASCII family string plus a terminating zero, and the file
			// must start with exactly these bytes.
			byte[] ExpectedProductFamilyBytes=new byte[asc_enc.GetByteCount( ExpectedProductFamily )+1];
			asc_enc.GetBytes( ExpectedProductFamily, 0, ExpectedProductFamily.Length, ExpectedProductFamilyBytes, 0 );
			ExpectedProductFamilyBytes[ExpectedProductFamilyBytes.Length-1]=0;
			byte[] ProductFamilyBytes=new byte[ExpectedProductFamilyBytes.Length];
			if( fs.Read( ProductFamilyBytes, 0, ExpectedProductFamilyBytes.Length )!=ExpectedProductFamilyBytes.Length )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("fs.Read( buff, 0, ExpectedProductFamilyBytes.Length ) != ExpectedProductFamilyBytes.Length");
				else
					return false;
			}
			if( !EqualByteArrays( ExpectedProductFamilyBytes, ProductFamilyBytes ) )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("!EqualByteArrays( ExpectedProductFamilyBytes, buff )");
				else
					return false;
			}
			ExpectedProductFamilyBytes=null;
			// Stores the family string without its terminator.
			ProductFamily=asc_enc.GetString( ProductFamilyBytes, 0, ProductFamilyBytes.Length-1 );
			ProductFamilyBytes=null;

			// PRODUCT SUBNAME
			string ExpectedProductSubname=YearContext;
			// Reads exactly as many bytes as YearContext plus one terminator: a four-character
			// year context reads five bytes, and the fifth must be zero.
			byte[] ProductSubnameBytes=new byte[asc_enc.GetByteCount( ExpectedProductSubname )+1];
			if( fs.Read( ProductSubnameBytes, 0, ProductSubnameBytes.Length )!=ProductSubnameBytes.Length )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("fs.Read( ProductSubnameBytes, 0, ProductSubnameBytes.Length ) != ProductSubnameBytes.Length");
				else
					return false;
			}
			if( ProductSubnameBytes[ProductSubnameBytes.Length-1]!=0 )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("ProductSubnameBytes[ProductSubnameBytes.Length-1]!=0");
				else
					return false;
			}
			ProductSubname=asc_enc.GetString( ProductSubnameBytes, 0, ProductSubnameBytes.Length-1 );
			ProductSubnameBytes=null;
			// The text must also match, so a subname of equal length but different characters is
			// rejected too.
			if( ProductSubname.CompareTo( ExpectedProductSubname )!=0 )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("ProductSubname.CompareTo(ExpectedProductSubname)!=0");
				else
					return false;
			}

			// FILE TYPE
			string ExpectedFileType=TrybContext;
			// Same pattern for the file type, sized by TrybContext.
			byte[] FileTypeBytes=new byte[asc_enc.GetByteCount( ExpectedFileType )+1];
			if( fs.Read( FileTypeBytes, 0, FileTypeBytes.Length )!=FileTypeBytes.Length )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("fs.Read( FileTypeBytes, 0, FileTypeBytes.Length ) != FileTypeBytes.Length");
				else
					return false;
			}
            if( FileTypeBytes[FileTypeBytes.Length-1]!=0 )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("FileTypeBytes[FileTypeBytes.Length-1]!=0");
				else
					return false;
			}
            FileType=asc_enc.GetString( FileTypeBytes, 0, FileTypeBytes.Length-1 );
            FileTypeBytes=null;
            if (FileType.CompareTo( ExpectedFileType )!=0) 
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("FileType.CompareTo(ExpectedFileType)!=0");
				else
					return false;
			}

			// FORMAT VERSION
			int tmp=fs.ReadByte();
			if( tmp<0 )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("FormatVersion < 0");
				else
					return false;
			}
			FormatVersion=(byte) tmp;
			if( FormatVersion!=1 )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("FormatVersion!=1");
				else
					return false;
			}

			// FILE HASH ALGORITHM
			if( ! ReadInt( fs, ref FileHashAlgorithm ) )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("!ReadInt( fs, ref FileHashAlgorithm )");
				else
					return false;
			}
			if( FileHashAlgorithm==0 )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("FileHashAlgorithm==0");
				else
					return false;
			}

			// FILE HASH SIZE
			if( ! ReadInt( fs, ref FileHashSize) )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("!ReadInt( fs, ref FileHashSize )");
				else
					return false;
			}
			if( FileHashSize==0 )
			{
				fs.Close();
				fs=null;
				if( doThrow )
					throw new Exception("FileHashSize==0");
				else
					return false;
			}

			// FILE HASH
			if( cc==null )
				cc=new Context( provider, type );
			// The numeric id from the file is cast to Algorithm; any exception from creating the
			// Hash is not caught, so it reaches the caller even when doThrow is false.
			using( Hash ha=new Hash( cc, (Algorithm) FileHashAlgorithm ) )
			{
				// The stored size must equal the provider's size for this algorithm, which also
				// bounds the FileHash allocation below.
				if( FileHashSize!=ha.GetIntParam( Hash.HashParam.Size ) ) 
				{
					fs.Close();
					fs=null;
					if( doThrow )
						throw new Exception("FileHashSize!=ha.GetIntParam( HashParam.Size )");
					else
						return false;
				}
				FileHash=new byte[FileHashSize];
				if( fs.Read( FileHash, 0, (int) FileHashSize )!=FileHashSize )
				{
					FileHash=null;
					fs.Close();
					fs=null;
					if( doThrow )
						throw new Exception("fs.Read( FileHash, 0, (int)FileHashSize )!=FileHashSize");
					else
						return false;
				}

				// PUBLIC HEADER SIZE
                HashingReader hrs=new HashingReader( ha, fs );
				if( ! ReadInt( hrs, ref PublicHeaderSize))
				{
					fs.Close();
					fs=null;
					if( doThrow )
						throw new Exception("!ReadInt( hrs, ref PublicHeaderSize )");
					else
						return false;
				}
				// A size beyond the file's length can only come from a damaged file.
				if( PublicHeaderSize==0 || PublicHeaderSize>fs.Length )
				{
					fs.Close();
					fs=null;
					if( doThrow )
						throw new Exception("PublicHeaderSize==0 || PublicHeaderSize>fs.Length");
					else
						return false;
				}

				// PUBLIC HEADER
				byte[] PublicHeaderBytes=new byte[PublicHeaderSize];
				if( hrs.Read( PublicHeaderBytes, 0, (int) PublicHeaderSize )!=PublicHeaderSize )
				{
					fs.Close();
					fs=null;
					if( doThrow )
						throw new Exception("hrs.Read( PublicHeaderBytes, 0, (int)PublicHeaderSize )!=PublicHeaderSize");
					else
						return false;
				}
                // Wraps the header bytes without copying them; XmlDocument.Load detects the text
                // encoding from the bytes themselves.
                MemoryStream ms=new MemoryStream( PublicHeaderBytes, 0, (int)PublicHeaderSize, false, true );
                using (ms)
                {
				PublicHeader=new XmlDocument();
				try
				{
					PublicHeader.Load( ms );
				} 
				catch( Exception e )
				{
					// On a parse failure PublicHeader is left null, and when throwing, the
					// parser's exception is kept as the inner exception.
					PublicHeader=null;
					fs.Close();
					fs=null;
					if( doThrow )
						throw new Exception("PublicHeader.Load( ms )",e);
					else
						return false;
				}
				}
				// FULL_PRODUCT_NAME
				XmlElement tmp_el;
				XmlAttribute tmp_at;
                // Each value below is optional: a missing element or attribute yields null rather
                // than an error.
                tmp_el=(XmlElement) PublicHeader.SelectSingleNode("/PublicHeader/Product/FullName");
                if (tmp_el == null)
                    FullProductName = null;
                else
				    FullProductName=tmp_el.InnerText;

                tmp_el = (XmlElement)PublicHeader.SelectSingleNode("/PublicHeader/Product/Version");
                if (tmp_el == null)
                    ProductVersion = null;
                else
                    ProductVersion = tmp_el.InnerText;

                tmp_at = (XmlAttribute)PublicHeader.SelectSingleNode("/PublicHeader/Product/Version/@File");
                if (tmp_at == null)
                    InterfaceVersion = null;
                else
                    InterfaceVersion = tmp_at.InnerText;
                
                tmp_at = (XmlAttribute)PublicHeader.SelectSingleNode("/PublicHeader/Motor/@Version");
                if (tmp_at == null)
                    MotorVersion = null;
                else
                    MotorVersion = tmp_at.InnerText;
                
                tmp_at = (XmlAttribute)PublicHeader.SelectSingleNode("/PublicHeader/Script/@Version");
                if (tmp_at == null)
                    ScriptVersion = null;
                else
                    ScriptVersion = tmp_at.InnerText;

                tmp_at = (XmlAttribute)PublicHeader.SelectSingleNode("/PublicHeader/Script/@Name");
                if (tmp_at == null)
                    ScriptName = null;
                else
                    ScriptName = tmp_at.InnerText;

                tmp_at = (XmlAttribute)PublicHeader.SelectSingleNode("/PublicHeader/Script/@Wizzard");
                if (tmp_at == null)
                    ScriptWizzard = null;
                else
                    ScriptWizzard = tmp_at.InnerText;
                
				// Only the exact text "true" marks the file as password protected; any other
				// value, or no Data element, means unprotected.
				tmp_at=(XmlAttribute) PublicHeader.SelectSingleNode("/PublicHeader/Data/@Password");
                if( tmp_at==null )
					IsPasswordProtected=false;
				else
					IsPasswordProtected=tmp_at.InnerText=="true";

				// Taken after the header is read and before the tail is drained; LoadEncrypted
				// seeks back here.
				encStartPos=fs.Position;
				byte[] buffx=new byte[1024];
				while( hrs.Read( buffx, 0, 1024 )!=0 );
				hrs.Close();
				hrs=null;
				// The hash value is taken only after the whole tail has been read.
				CalculatedFileHash=ha.GetParam( Hash.HashParam.Value );
				if( !EqualByteArrays( CalculatedFileHash, FileHash ) )
				{
					fs.Close();
					fs=null;
					if( doThrow )
						throw new Exception("!EqualByteArrays( CalculatedFileHash, FileHash )");
					else
						return false;
				}

				// Rewinds fs for LoadEncrypted, because draining the tail left it at end of file.
				fs.Position=encStartPos;
			}
			// On success fs stays open and cc stays alive; the caller follows with LoadEncrypted
			// or releases them with Close.
			return true;
		}

        /// <summary>
        /// Ładuje tylko część zaszyfrowaną (wcześniej obowiązkowo trzeba załadować część niezaszyfrowaną metodami LoadPlain).
        /// </summary>
        /// <param name="Password">Hasło dostępu.</param>
        /// <param name="YearContext">Rok</param>
        /// <returns>Czy OK ?</returns>
		public bool LoadEncrypted( string Password, string YearContext )
		{
			// Reports format errors as false; it always closes the file, so the plain part has to
			// be loaded again before another call.
			return LoadEncrypted( Password,false,YearContext );
		}

        /// <summary>
        /// Ładuje tylko część zaszyfrowaną (wcześniej obowiązkowo trzeba załadować część niezaszyfrowaną metodami LoadPlain).
        /// </summary>
        /// <param name="Password">Hasło dostępu.</param>
        /// <param name="doThrow">Czy rekacja na wyjątki (true) lub zwracany kod błędu (false).</param>
        /// <param name="YearContext">Rok</param>
        /// <returns>Czy OK ?</returns>
		public bool LoadEncrypted( string Password, bool doThrow, string YearContext )
		{
			// Needs fs, cc, encStartPos and IsPasswordProtected from a successful LoadPlain;
			// without one fs is null and this line throws NullReferenceException.
			fs.Position=encStartPos;

			ASCIIEncoding asc_enc=new ASCIIEncoding();
			UnicodeEncoding uni_enc=new UnicodeEncoding( false, false );

			Key k;
			// Key derivation must match Save exactly: an MD5 hash of a phrase, encoded as UTF-16
			// little-endian without a byte order mark, turned into a 192-bit Triple DES key.
			using( Hash ha=new Hash( cc, Algorithm.MD5 ) )
			{
				string str;
				// Without protection a fixed phrase is hashed, so the key depends on the password
				// only when the public header says so, and Password is ignored otherwise.
				if( !IsPasswordProtected )
					str="KEY_PHRASE_PLACEHOLDER";
				else
					str=String.Format("PASSWORD_PREFIX_PLACEHOLDER{0}PASSWORD_SUFFIX_PLACEHOLDER",Password);
				byte[] buff=new byte[uni_enc.GetByteCount( str )];
				uni_enc.GetBytes( str, 0, str.Length, buff, 0 );
				ha.AddDataToHash( buff );
				k=new Key( ha, Algorithm.TripleDES, KeyFlags3DES192 );
			}
			try
			{
				// Decrypts from the current fs position, which is encStartPos.
				DecryptingReader cs=new DecryptingReader( k, fs );
				// The decrypted data must start with the family string and YearContext joined and
				// NUL-terminated; this is the first check that the derived key is right.
				string ExpectedEncryptedPrefix="Jupiter"+YearContext;
				byte[] ExpectedEncryptedPrefixBytes=new byte[asc_enc.GetByteCount( ExpectedEncryptedPrefix ) +1];
				asc_enc.GetBytes( ExpectedEncryptedPrefix, 0, ExpectedEncryptedPrefix.Length, ExpectedEncryptedPrefixBytes, 0 );
				ExpectedEncryptedPrefixBytes[ExpectedEncryptedPrefixBytes.Length-1]=0;

				byte[] EncryptedPrefixBytes=new byte[ExpectedEncryptedPrefixBytes.Length];
				if( cs.Read( EncryptedPrefixBytes, 0, ExpectedEncryptedPrefixBytes.Length ) != ExpectedEncryptedPrefixBytes.Length )
				{
					if( doThrow )
						throw new Exception("cs.Read( EncryptedPrefixBytes, 0, ExpectedEncryptedPrefixBytes.Length ) != ExpectedEncryptedPrefixBytes.Length");
					else
						return false;
				}
				if( !EqualByteArrays( ExpectedEncryptedPrefixBytes, EncryptedPrefixBytes ) )
				{
					if( doThrow )
						throw new Exception("!EqualByteArrays( ExpectedEncryptedPrefixBytes, EncryptedPrefixBytes )");
					else
						return false;
				}
				ExpectedEncryptedPrefixBytes=null;
				EncryptedPrefix=asc_enc.GetString( EncryptedPrefixBytes, 0, EncryptedPrefixBytes.Length-1 );
				EncryptedPrefixBytes=null;

				// Size of the optional blob, big-endian like the other ints.
				if( !ReadInt( cs, ref EncryptedAdditionalDataSize ) )
				{
					if( doThrow )
						throw new Exception("!ReadInt( cs, ref EncryptedAdditionalDataSize )");
					else
						return false;
				}

				// With size 0 no bytes are read and EncryptedAdditionalData keeps the null set by
				// Clear.
				if( EncryptedAdditionalDataSize!=0 )
				{
					EncryptedAdditionalData=new byte[EncryptedAdditionalDataSize];
					if( cs.Read( EncryptedAdditionalData, 0, (int) EncryptedAdditionalDataSize )!=EncryptedAdditionalDataSize )
					{
						if( doThrow )
							throw new Exception("cs.Read( EncryptedAdditionalData, 0, (int)EncryptedAdditionalDataSize )!=EncryptedAdditionalDataSize");
						else
							return false;
					}
				}

				AllData=new XmlDocument();
				try
				{
					// The XML is parsed straight from the decrypting stream, so it runs to the end
					// of the decrypted data.
					AllData.Load( cs );
					string aa;
					aa=AllData.InnerXml;
				}
				catch( Exception e )
				{
					// On a parse failure AllData is null, and the finally block still disposes the
					// key and closes fs.
					AllData=null;
					if( doThrow )
						throw new Exception("AllData.Load( cs )",e);
					else
						return false;
				}

                // Paths are relative to the document node, so they start at the root element Data;
                // every missing node below leaves its field null.
                InternalHeader = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader");
                XmlElement tmp_el;
                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Podatnik");
                // GetAttribute returns an empty string, not null, when Podatnik exists without a
                // typ attribute.
                if (tmp_el == null)
                    PodatnikRodzaj = null;
                else
                    PodatnikRodzaj = tmp_el.GetAttribute("typ");

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Podatnik/Nazwa/Imie");
                if (tmp_el == null)
                    PodatnikImie = null;
                else
                    PodatnikImie = tmp_el.InnerText;

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Podatnik/Nazwa/Nazwisko");
                if (tmp_el == null)
                    PodatnikNazwisko = null;
                else
                    PodatnikNazwisko = tmp_el.InnerText;

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Podatnik/Nazwa/NazwaPelna");
                if (tmp_el == null)
                    PodatnikNazwa = null;
                else
                    PodatnikNazwa = tmp_el.InnerText;

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Podatnik/NIP");
                if (tmp_el == null)
                    PodatnikNIP = null;
                else
                    PodatnikNIP = tmp_el.InnerText;

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Podatnik/PESEL");
                if (tmp_el == null)
                    PodatnikPESEL = null;
                else
                    PodatnikPESEL = tmp_el.InnerText;

                // The Platnik fields mirror those of Podatnik and are read from the same
                // InternalHeader.
                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Platnik");
                if (tmp_el == null)
                    PlatnikRodzaj = null;
                else
                    PlatnikRodzaj = tmp_el.GetAttribute("typ");

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Platnik/NIP");
                if (tmp_el == null)
                    PlatnikNIP = null;
                else
                    PlatnikNIP = tmp_el.InnerText;

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Platnik/PESEL");
                if (tmp_el == null)
                    PlatnikPESEL = null;
                else
                    PlatnikPESEL = tmp_el.InnerText;

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Platnik/Nazwa/NazwaPelna");
                if (tmp_el == null)
                    PlatnikNazwa = null;
                else
                    PlatnikNazwa = tmp_el.InnerText;

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Platnik/Nazwa/Imie");
                if (tmp_el == null)
                    PlatnikImie = null;
                else
                    PlatnikImie = tmp_el.InnerText;

                tmp_el = (XmlElement)AllData.SelectSingleNode("Data/InternalHeader/Platnik/Nazwa/Nazwisko");
                if (tmp_el == null)
                    PlatnikNazwisko = null;
                else
                    PlatnikNazwisko = tmp_el.InnerText;

                // These three elements remain nodes of AllData; Save imports them into a fresh
                // document only when AllData is null.
                rozl = (XmlElement)AllData.SelectSingleNode("Data/rozl");
                Export = (XmlElement)AllData.SelectSingleNode("Data/Export");
                Edeklaracje = (XmlElement)AllData.SelectSingleNode("Data/Edeklaracje");
			}
			finally
			{
				// Runs on success, on false returns and on exceptions alike, so the key is
				// disposed and the file closed, ending the load.
				k.Dispose();
				k=null;
				fs.Close();
				fs=null;
			}
			return true;
		}

        /// <summary>
        /// Ustawia istotne właściwości dla pustego schematu pliku.
        /// </summary>
        public void PrepareToSaveRozl()
        {
            // Gives an unloaded instance the family string LoadPlain expects and a nonzero hash
            // algorithm, which LoadPlain requires; the other strings Save writes must still be set
            // by the caller.
            ProductFamily="Jupiter";
            FileHashAlgorithm=(uint) Algorithm.SHA;
        }

        /// <summary>
        /// Zapisuje plik (domyślny provider).
        /// </summary>
        /// <param name="FilePath">Ścieżka</param>
        /// <param name="password">Hasło</param>
		public void Save( string FilePath, string password )
		{
            // Same provider as the default LoadPlain, so the hash size written matches what
            // loading expects.
            Save(FilePath, password, WinAPI.MS_ENHANCED_PROV, Context.ProviderType.RSA_FULL);
		}

        /// <summary>
        /// Zapisuje plik (wskazany provider).
        /// </summary>
        /// <param name="FilePath">Ścieżka</param>
        /// <param name="password">Hasło</param>
        /// <param name="provider">Nazwa Providera</param>
        /// <param name="type">Typ Providera</param>
		public void Save( string FilePath, string password, string provider, Context.ProviderType type )
		{
			ASCIIEncoding asc_enc=new ASCIIEncoding();
			// FileMode.Create truncates an existing file; the finally block closes fs whether
			// writing succeeds or fails.
			fs=new FileStream( FilePath, FileMode.Create );
			try
			{
				// PRODUCT FAMILY
				byte[] buffx=new byte[asc_enc.GetByteCount( ProductFamily )+1];
				asc_enc.GetBytes( ProductFamily, 0, ProductFamily.Length, buffx, 0 );
				buffx[buffx.Length-1]=0;
				fs.Write( buffx, 0, buffx.Length );
				buffx=null;

				// PRODUCT SUBNAME
				buffx=new byte[asc_enc.GetByteCount( ProductSubname )+1];
				asc_enc.GetBytes( ProductSubname, 0, ProductSubname.Length, buffx, 0 );
				buffx[buffx.Length-1]=0;
				fs.Write( buffx, 0, buffx.Length );
				buffx=null;

				// FILE TYPE
				buffx=new byte[asc_enc.GetByteCount(FileType)+1];
				asc_enc.GetBytes( FileType, 0, FileType.Length, buffx, 0 );
				buffx[buffx.Length-1]=0;
				fs.Write( buffx, 0, buffx.Length );
				buffx=null;

				// FORMAT VERSION
				FormatVersion=1;
				// Forced to 1, the only version LoadPlain accepts.
				fs.WriteByte( FormatVersion );

				// FILE HASH ALGORITHM
				WriteInt( fs, FileHashAlgorithm );

				// FILE HASH
				if( cc!=null )
					cc.Dispose();
				cc=new Context( provider, type );
				using( Hash ha=new Hash( cc, (Algorithm) FileHashAlgorithm ) )
				{
					// The size comes from the provider, so the stored size always agrees with the
					// hash that later fills the slot.
					FileHashSize=ha.GetIntParam( Hash.HashParam.Size );
					WriteInt( fs, FileHashSize );
					// Remembers where the hash goes and reserves that many zero bytes; the real
					// value overwrites them at the end.
					long fileHashPos=fs.Position;
					buffx=new byte[FileHashSize];
					fs.Write( buffx, 0, (int) FileHashSize );

					// A header loaded with the file is made anew when the password protection
					// changes, so the header and the key always agree.
					if( PublicHeader!=null && IsPasswordProtected!=(password!=null) )
						PublicHeader=null;
					// The rebuilt header holds the product, motor and script values from the
					// fields; a Data element is added only when a password is given, matching how
					// LoadPlain reads the flag.
					if( PublicHeader==null )
					{
						// TWORZE PUBLIC HEADER
						PublicHeader=new XmlDocument();
						PublicHeader.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\" ?><PublicHeader />");
						XmlElement tm_el;
						XmlElement tm_el1;
                        XmlAttribute tm_at;
						XmlElement pub_root=PublicHeader.DocumentElement;

						tm_el1=(XmlElement) pub_root.AppendChild( PublicHeader.CreateElement("Product") );
						tm_el1.AppendChild( PublicHeader.CreateElement("FullName") ).InnerText=FullProductName;
						tm_el=(XmlElement) tm_el1.AppendChild( PublicHeader.CreateElement("Version") );
						tm_el.InnerText=ProductVersion;
						tm_at=PublicHeader.CreateAttribute("File");
						tm_el.Attributes.SetNamedItem( tm_at );
						tm_at.InnerText=InterfaceVersion;

						tm_el1=(XmlElement) pub_root.AppendChild( PublicHeader.CreateElement("Motor") );
						tm_at=PublicHeader.CreateAttribute("Version");
						tm_el1.Attributes.SetNamedItem( tm_at );
						tm_at.InnerText=MotorVersion;

						tm_el1=(XmlElement) pub_root.AppendChild( PublicHeader.CreateElement("Script") );
						tm_at=PublicHeader.CreateAttribute("Version");
						tm_el1.Attributes.SetNamedItem( tm_at );
						tm_at.InnerText=ScriptVersion;
                        tm_at = PublicHeader.CreateAttribute("Name");
						tm_el1.Attributes.SetNamedItem( tm_at );
						tm_at.InnerText=ScriptName;
                        tm_at = PublicHeader.CreateAttribute("Wizzard");
						tm_el1.Attributes.SetNamedItem( tm_at );
						tm_at.InnerText=ScriptWizzard;
                        // IsPasswordProtected is taken from the password argument only while a
                        // header is built; a kept header keeps its flag, which the check above has
                        // already matched to the password.
                        IsPasswordProtected= password != null;
						if( IsPasswordProtected )
						{
							tm_el1=(XmlElement) pub_root.AppendChild( PublicHeader.CreateElement("Data") );
							tm_at=PublicHeader.CreateAttribute("Password");
							tm_el1.Attributes.SetNamedItem( tm_at );
							tm_at.InnerText="true";
						}
					}
					// Everything written through hws from here on, the header size, the header and
					// the encrypted body, is hashed, the same span LoadPlain hashes.
					using( HashingWriter hws=new HashingWriter( ha, fs ) )
					{
						using( MemoryStream memo=new MemoryStream() )
						{
							// Serialized to memory first because its byte length has to be written
							// before it.
							PublicHeader.Save( memo );
							PublicHeaderSize=(uint) memo.Length;
							WriteInt( hws, PublicHeaderSize);
							memo.WriteTo( hws );
						}
						Key k1;
						// Same key derivation as LoadEncrypted, so the file can be read back with
						// the same password.
						using( Hash ha1=new Hash( cc, Algorithm.MD5 ) )
						{
							string str;
							if( !IsPasswordProtected )
								str="KEY_PHRASE_PLACEHOLDER";
							else
								str=String.Format("PASSWORD_PREFIX_PLACEHOLDER{0}PASSWORD_SUFFIX_PLACEHOLDER",password);
							UnicodeEncoding uni_enc=new UnicodeEncoding( false, false );
							byte[] buff=new byte[uni_enc.GetByteCount( str )];
							uni_enc.GetBytes( str, 0, str.Length, buff, 0 );
							ha1.AddDataToHash( buff );
							k1=new Key( ha1, Algorithm.TripleDES, KeyFlags3DES192 );
						}
						try
						{
							// Encryption sits on top of hashing, so the hash covers the ciphertext
							// as stored, which is what LoadPlain reads.
							EncryptingWriter esw=new EncryptingWriter( k1, hws );

							// EncryptedPrefix must already hold the family string followed by the
							// year context, or LoadEncrypted will reject the file; Save does not
							// set it.
							buffx=new byte[asc_enc.GetByteCount(EncryptedPrefix)+1];
							asc_enc.GetBytes( EncryptedPrefix, 0, EncryptedPrefix.Length, buffx, 0 );
							buffx[buffx.Length-1]=0;
							esw.Write( buffx, 0, buffx.Length );
							buffx=null;

							// A null blob is written as size 0 with no data, which LoadEncrypted
							// reads back as null.
							if( EncryptedAdditionalData==null )
								EncryptedAdditionalDataSize=0;
							else
								EncryptedAdditionalDataSize=(uint) EncryptedAdditionalData.Length;
							WriteInt( esw, EncryptedAdditionalDataSize );
							if( EncryptedAdditionalDataSize>0 )
								esw.Write( EncryptedAdditionalData, 0, (int) EncryptedAdditionalDataSize );

							//
							// Z PLIKU ROZLICZENIOWEGO
							//
							if (AllData == null)
							{
								AllData=new XmlDocument();
								AllData.LoadXml("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Data />");

                                if (InternalHeader == null)
                                {
                                    // Without an InternalHeader one is built from the Podatnik and
                                    // Platnik fields, with the typ attributes taken from the
                                    // Rodzaj fields.
                                    InternalHeader = AllData.CreateElement("InternalHeader");

                                    XmlElement tm_el;
                                    XmlElement tm_el1;

                                    tm_el=(XmlElement) InternalHeader.AppendChild( AllData.CreateElement("Podatnik") );
                                    tm_el.SetAttribute("typ",PodatnikRodzaj);

                                    tm_el1 = (XmlElement)tm_el.AppendChild(AllData.CreateElement("Nazwa"));
                                    tm_el1.AppendChild(AllData.CreateElement("Imie")).InnerText = PodatnikImie;
                                    tm_el1.AppendChild(AllData.CreateElement("Nazwisko")).InnerText = PodatnikNazwisko;
                                    tm_el1.AppendChild(AllData.CreateElement("NazwaPelna")).InnerText = PodatnikNazwa;

                                    // Podatnik_IDP equal to "P" writes PESEL; any other value,
                                    // null included, writes NIP.
                                    if (Podatnik_IDP == "P")
                                    {
                                        tm_el.AppendChild(AllData.CreateElement("PESEL")).InnerText = PodatnikPESEL;
                                    }
                                    else
                                    {
                                        tm_el.AppendChild(AllData.CreateElement("NIP")).InnerText = PodatnikNIP;
                                    }

									InternalHeader.AppendChild(tm_el);

                                    tm_el=(XmlElement) InternalHeader.AppendChild( AllData.CreateElement("Platnik") );
                                    tm_el.SetAttribute("typ", PlatnikRodzaj);

                                    tm_el1 = (XmlElement)tm_el.AppendChild(AllData.CreateElement("Nazwa"));
                                    tm_el1.AppendChild(AllData.CreateElement("Imie")).InnerText = PlatnikImie;
                                    tm_el1.AppendChild(AllData.CreateElement("Nazwisko")).InnerText = PlatnikNazwisko;
                                    tm_el1.AppendChild(AllData.CreateElement("NazwaPelna")).InnerText = PlatnikNazwa;

                                    if (Platnik_IDP == "P")
                                    {
                                        tm_el.AppendChild(AllData.CreateElement("PESEL")).InnerText = PlatnikPESEL;
                                    }
                                    else
                                    {
                                        tm_el.AppendChild(AllData.CreateElement("NIP")).InnerText = PlatnikNIP;
                                    }

                                    InternalHeader.AppendChild(tm_el);
                
                                    // InternalHeader was created by AllData, so it can be appended
                                    // directly; in the other branch it belongs to another document
                                    // and has to be imported.
                                    AllData.DocumentElement.AppendChild(InternalHeader);
                                }
                                else
                                {
                                    // A deep ImportNode is needed because a node owned by another
                                    // XmlDocument cannot be appended as it is.
                                    AllData.DocumentElement.AppendChild(AllData.ImportNode(InternalHeader, true));
                                }
                                
                                // Expects rozl, Export and Edeklaracje to be set, since each is
                                // deep-copied into the new document.
                                AllData.DocumentElement.AppendChild(AllData.ImportNode(rozl, true));
                                AllData.DocumentElement.AppendChild(AllData.ImportNode(Export, true));
                                AllData.DocumentElement.AppendChild(AllData.ImportNode(Edeklaracje, true));
                            }
							AllData.Save( esw );
							// Closed before the key is disposed and before the hash value is read,
							// so all encrypted bytes reach hws first.
							esw.Close();
						}
						finally
						{
							// The key is disposed even if writing fails.
							k1.Dispose();
						}
					}

					// Goes back to the reserved slot; the hash value is read only after hws has
					// been disposed, so every hashed byte is included.
					fs.Position=fileHashPos;
					FileHash=ha.GetParam( Hash.HashParam.Value );
				}
				// The saved hash also counts as the calculated one, as if the file had just been
				// verified.
				CalculatedFileHash=FileHash;
				// A value of another length would not fit the reserved slot, so Save throws
				// instead of writing it.
				if( FileHash.Length!=FileHashSize )
					throw new System.Exception("Błąd obliczania sumy kontrolnej pliku.");
				// Overwrites the zero bytes; everything after the slot is already final.
				fs.Write( FileHash, 0, (int) FileHashSize );
			}
			finally
			{
				// Runs on success and on failure alike; after an exception the partly written file
				// is left on disk.
				fs.Close();
			}
		}
	}
}
