/*
 * Carries download progress as a current file number and a total file count, both set by the
 * constructor.
 */
using UnityEngine;

namespace Advent.Core
{
    public class FileDownloadedEventData
    {
        public int currentFile;
        public int totalFiles;

        public FileDownloadedEventData(int currentFile, int totalFiles)
        {
            this.currentFile = currentFile;
            this.totalFiles = totalFiles;
        }
    }
}
