/*
 * Contract for picking, saving and opening files; picking and saving complete asynchronously.
 */
using System.Threading.Tasks;

namespace Dasho.FilePicker.Abstractions
{
    public interface IFilePicker
    {
        Task<FileData> PickFile();
        Task<bool> SaveFile(FileData fileToSave);
        void OpenFile(string fileToOpen);
        void OpenFile(FileData fileToOpen);
    }
}
