/*
 * Installing a folder opens or creates a local folder of the same name and then walks the source
 * tree. CopyFolderAsync copies the files of each level first and then recurses into its
 * subfolders. Files already in local storage that are absent from the source are left as they are.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using PCLStorage;

namespace ElbeRio
{
    // The data folders shipped with the app lie next to its assembly (Data/<folder>); installing copies one into local storage.
    public static class StorageHelperAndroid
    {
        public static string GetResourceFolderPath(string folder)
        {
            return Path.Combine(AppContext.BaseDirectory, "Data", folder);
        }

        public static async Task InstallDataFolderAsync(string folder)
        {
            // OpenIfExists lets a repeated install reuse the folder that is already there.
            IFolder localFolder = await FileSystem.Current.LocalStorage.CreateFolderAsync(folder, CreationCollisionOption.OpenIfExists);
            await CopyFolderAsync(GetResourceFolderPath(folder), localFolder);
        }

        static async Task CopyFolderAsync(string sourcePath, IFolder destinationFolder)
        {
            foreach (var filePath in Directory.GetFiles(sourcePath))
            {
                // ReplaceExisting makes each repeated install overwrite the earlier copy of a
                // file.
                IFile file = await destinationFolder.CreateFileAsync(Path.GetFileName(filePath), CreationCollisionOption.ReplaceExisting);
                using (Stream fromStream = System.IO.File.OpenRead(filePath))
                using (Stream toStream = await file.OpenAsync(PCLStorage.FileAccess.ReadAndWrite))
                {
                    await fromStream.CopyToAsync(toStream);
                }
            }

            foreach (var dirPath in Directory.GetDirectories(sourcePath))
            {
                // Each subfolder is created or opened under the destination and filled by the same
                // method, so the recursion is as deep as the source tree.
                await CopyFolderAsync(dirPath, await destinationFolder.CreateFolderAsync(Path.GetFileName(dirPath), CreationCollisionOption.OpenIfExists));
            }
        }
    }
}
