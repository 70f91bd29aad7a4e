/*
 * Manages the local machine's trusted root certificate store. A probe reports whether the store
 * can be opened for writing, a lookup matches certificates by subject name, and registration adds
 * a certificate loaded from a file. Each call opens and closes its own store handle.
 */
using System.Security.Cryptography.X509Certificates;

namespace SimpleGuiUpdater
{
 internal static class CertificateUpdate
 {
  private static X509Store Open(OpenFlags flags)
  {
   var store = new X509Store(StoreName.Root, StoreLocation.LocalMachine);
   store.Open(flags);
   return store;
  }

  public static bool IsStoreAccessible
  {
   get
   {
    try
    {
     // Opening for writing throws without sufficient rights, and the catch turns that into false.
     Open(OpenFlags.ReadWrite).Close();
     return true;
    }
    catch
    {
     return false;
    }
   }
  }

  public static bool IsCertificateRegistered(string name)
  {
   using (var store = Open(OpenFlags.ReadOnly))
    return store.Certificates.Find(X509FindType.FindBySubjectName, name, false).Count > 0;
  }

  public static void RegisterCertificate(string path)
  {
   using (var store = Open(OpenFlags.ReadWrite))
    store.Add(new X509Certificate2(path));
  }
 }
}
