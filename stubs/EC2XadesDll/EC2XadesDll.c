/*
 * Stand-in for EC2XadesDll.dll, the native XAdES signer that JupiterPro's EC2Xades class calls
 * (003_JupiterPro/src/EC2Xades.cs). Built as libEC2XadesDll.so beside the program, where Mono
 * finds it under the name "EC2XadesDll.dll". It has the functions the e-declaration wizard
 * reaches: the XML to sign (mode 2: Base64 of its UTF-8 bytes), Sign, the signed document as
 * Base64, the last error. Sign puts an enveloped XML signature (RSA-SHA256, the certificate in
 * KeyInfo) before the root's end tag and has xmlsec1 compute it with the private key and the
 * certificate named by EC2XADES_KLUCZ and EC2XADES_CERTYFIKAT (PEM files): the signer's choice
 * of certificate, which the Windows library makes from the user's certificate store.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <sys/wait.h>
#include <openssl/evp.h>

static char *dane = NULL;       /* the XML to sign */
static char *podpisany = NULL;  /* the signed XML */
static unsigned int kod_bledu = 0;
static char opis_bledu[512] = "";

static const char *szablon =
	"<ds:Signature xmlns:ds=\"http://www.w3.org/2000/09/xmldsig#\" Id=\"Signature\"><ds:SignedInfo>"
	"<ds:CanonicalizationMethod Algorithm=\"http://www.w3.org/TR/2001/REC-xml-c14n-20010315\"/>"
	"<ds:SignatureMethod Algorithm=\"http://www.w3.org/2001/04/xmldsig-more#rsa-sha256\"/>"
	"<ds:Reference URI=\"\"><ds:Transforms><ds:Transform Algorithm=\"http://www.w3.org/2000/09/xmldsig#enveloped-signature\"/>"
	"</ds:Transforms><ds:DigestMethod Algorithm=\"http://www.w3.org/2001/04/xmlenc#sha256\"/><ds:DigestValue/></ds:Reference>"
	"</ds:SignedInfo><ds:SignatureValue/><ds:KeyInfo><ds:X509Data/></ds:KeyInfo></ds:Signature>";

static int Blad(unsigned int kod, const char *opis)
{
	kod_bledu = kod;
	snprintf(opis_bledu, sizeof opis_bledu, "%s", opis);
	return 0;
}

static void Zwolnij(void)
{
	free(dane);
	free(podpisany);
	dane = podpisany = NULL;
}

void EC2XadesDLL(void)
{
	Zwolnij();
	Blad(0, "");
}

void EC2XadesCloseDLL(void)
{
	Zwolnij();
}

int SetXMLToSignDLL(short nMode, const char *szReferenceURI, const char *szData)
{
	size_t n = strlen(szData);
	free(dane);
	dane = malloc(n + 1);
	if (nMode != 2)
	{
		strcpy(dane, szData);
		return 1;
	}
	int m = EVP_DecodeBlock((unsigned char *)dane, (const unsigned char *)szData, (int)n);
	if (m < 0)
		return Blad(2, "Niepoprawne dane Base64 do podpisu.");
	while (n > 0 && szData[n - 1] == '=')
		n--, m--;
	dane[m] = 0;
	return 1;
}

static char *Czytaj(const char *plik)
{
	FILE *f = fopen(plik, "rb");
	if (f == NULL)
		return NULL;
	fseek(f, 0, SEEK_END);
	long n = ftell(f);
	fseek(f, 0, SEEK_SET);
	char *s = malloc(n + 1);
	s[fread(s, 1, n, f)] = 0;
	fclose(f);
	return s;
}

int SignDLL(short nMode)
{
	const char *klucz = getenv("EC2XADES_KLUCZ"), *cert = getenv("EC2XADES_CERTYFIKAT");
	char *koniec = dane == NULL ? NULL : strrchr(dane, '<');
	if (koniec == NULL || koniec[1] != '/')
		return Blad(3, "Brak dokumentu XML do podpisu.");
	if (klucz == NULL || cert == NULL || access(klucz, R_OK) != 0 || access(cert, R_OK) != 0)
		return Blad(4, "Nie wybrano certyfikatu do podpisu.");

	char we[] = "/tmp/ec2xadesXXXXXX", wy[] = "/tmp/ec2xadesXXXXXX", klucze[4096];
	int fd = mkstemp(we);
	FILE *f = fdopen(fd, "wb");
	fwrite(dane, 1, koniec - dane, f);
	fputs(szablon, f);
	fputs(koniec, f);
	fclose(f);
	close(mkstemp(wy));
	snprintf(klucze, sizeof klucze, "%s,%s", klucz, cert);

	int status = -1;
	pid_t pid = fork();
	if (pid == 0)
	{
		execlp("xmlsec1", "xmlsec1", "--sign", "--privkey-pem", klucze, "--output", wy, we, (char *)NULL);
		_exit(127);
	}
	if (pid > 0)
		waitpid(pid, &status, 0);
	free(podpisany);
	podpisany = status == 0 ? Czytaj(wy) : NULL;
	unlink(we);
	unlink(wy);
	if (podpisany == NULL || podpisany[0] == 0)
		return Blad(5, "Błąd podpisu dokumentu (xmlsec1).");
	return Blad(0, "") + 1;
}

/* Strings go back in malloc'd memory: Mono frees what a P/Invoke returns as string. */
char *GetBase64SignedDLL(void)
{
	if (podpisany == NULL)
		return strdup("");
	int n = (int)strlen(podpisany);
	char *b = malloc(4 * ((n + 2) / 3) + 1);
	EVP_EncodeBlock((unsigned char *)b, (const unsigned char *)podpisany, n);
	return b;
}

unsigned int GetErrorCodeDLL(void)
{
	return kod_bledu;
}

char *GetErrorDescriptionDLL(void)
{
	return strdup(opis_bledu);
}
