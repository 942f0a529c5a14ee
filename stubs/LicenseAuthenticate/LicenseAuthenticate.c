/* Stand-in for the native licence library LicenseAuthenticate.dll that
   Business/LicenseHelper.cs calls through DllImport. The real library can't be
   had here; this one always refuses: every serial number is invalid and no
   licence information is given out. Built with gcc by Dynamsoft.ITA.csproj into
   the site's bin/ and found by Mono through the dllmap in Dynamsoft.ITA.dll.config. */

int GetSerialNumberInfo(void *serialNumber, int *userID, int *productEdition,
                        int *licenseType, int *licenseCount, int *licenseOpenable,
                        int *starterPack, long long *expirationDate)
{
    return 0;
}

int IsSerialNumberValid(void *serialNumber) { return 0; }

int GetExpirationYear(long long *expirationDate) { return 0; }
int GetExpirationMonth(long long *expirationDate) { return 0; }
int GetExpirationDay(long long *expirationDate) { return 0; }

int GetSoftwareEdition(void) { return 0; }
