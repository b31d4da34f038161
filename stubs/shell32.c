/*
 * Stand-in for the Windows shell's SHGetFileInfo (shell32.dll), which does not exist off Windows.
 * Built into libshell32.so beside the exe by src/ProcessViewWinApp.csproj where the OS is not
 * Windows. It finds no icon: hIcon stays zero and the call returns 0, as the shell does on failure,
 * so frmProcInfoView.getModuleIcon returns null and the module tab shows no icon.
 */
#include <stdint.h>

intptr_t SHGetFileInfo(const char *pszPath, uint32_t dwFileAttributes, void *psfi,
                       uint32_t cbSizeFileInfo, uint32_t uFlags)
{
    (void)pszPath;
    (void)dwFileAttributes;
    (void)psfi;
    (void)cbSizeFileInfo;
    (void)uFlags;
    return 0;
}
