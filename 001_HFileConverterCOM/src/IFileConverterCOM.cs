using System;
using System.Runtime.InteropServices;

namespace HFileConverterCOM
{
	/// <summary>
	/// I file converter com.
	/// </summary>
    [ComVisible(true), Guid("8814C43B-C062-4E09-A81E-2BF963521D15")]
    public interface IFileConverterCOM
    {
		/// <summary>
		/// Gets the pdf pages count.
		/// </summary>
		/// <returns>
		/// The pdf pages count.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='password'>
		/// Password.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(1)]
        int GetPdfPagesCount(string path, string password, out String error);

		/// <summary>
		/// Gets the words pages count.
		/// </summary>
		/// <returns>
		/// The words pages count.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='password'>
		/// Password.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(2)]
        int GetWordsPagesCount(string path, string password, out String error);

		/// <summary>
		/// Gets the cells sheets count.
		/// </summary>
		/// <returns>
		/// The cells sheets count.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='password'>
		/// Password.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(3)]
        int GetCellsSheetsCount(string path, string password, out String error);

		/// <summary>
		/// Gets the slides presentaions count.
		/// </summary>
		/// <returns>
		/// The slides presentaions count.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='password'>
		/// Password.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(4)]
        int GetSlidesPresentaionsCount(string path, string password, out String error);

		/// <summary>
		/// Ises the pdf encrypted.
		/// </summary>
		/// <returns>
		/// The pdf encrypted.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(5)]
        bool IsPdfEncrypted(string path, out String error);

		/// <summary>
		/// Ises the pdf password correct.
		/// </summary>
		/// <returns>
		/// The pdf password correct.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='password'>
		/// Password.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(6)]
        bool IsPdfPasswordCorrect(string path, string password, out String error);

		/// <summary>
		/// Ises the word encrypted.
		/// </summary>
		/// <returns>
		/// The word encrypted.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(7)]
        bool IsWordEncrypted(string path, out String error);

		/// <summary>
		/// Ises the word password correct.
		/// </summary>
		/// <returns>
		/// The word password correct.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='password'>
		/// Password.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(8)]
        bool IsWordPasswordCorrect(string path, string password, out String error);

		/// <summary>
		/// Ises the cells encrypted.
		/// </summary>
		/// <returns>
		/// The cells encrypted.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(9)]
        bool IsCellsEncrypted(string path, out String error);

		/// <summary>
		/// Ises the cells password correct.
		/// </summary>
		/// <returns>
		/// The cells password correct.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='password'>
		/// Password.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(10)]
        bool IsCellsPasswordCorrect(string path, string password, out String error);

		/// <summary>
		/// Ises the slides encrypted.
		/// </summary>
		/// <returns>
		/// The slides encrypted.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(11)]
        bool IsSlidesEncrypted(string path, out String error);

		/// <summary>
		/// Ises the slides password correct.
		/// </summary>
		/// <returns>
		/// The slides password correct.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='password'>
		/// Password.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(12)]
        bool IsSlidesPasswordCorrect(string path, string password, out String error);

		/// <summary>
		/// Detects the file format.
		/// </summary>
		/// <returns>
		/// The file format.
		/// </returns>
		/// <param name='path'>
		/// Path.
		/// </param>
		/// <param name='error'>
		/// Error.
		/// </param>
        [DispId(13)]
        String DetectFileFormat(string path, out String error);

    }
}
