/*
 * Lists the warning codes of the XceedZipLib COM library as an enum. The TypeIdentifier attribute
 * lets it stand in as an embedded interop type for the library's own enum.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace XceedZipLib
{
	[TypeIdentifier("db797681-40e0-11d2-9bd5-0060082ae372", "XceedZipLib.xcdWarning"), Guid("94BA0EF7-64FD-11D2-9C0D-0060082AE372")] public enum xcdWarning
	{
		/// <summary>
		/// Later members without a value count up by one from here, so xwrFileAlreadyOpenWrite is
		/// 320.
		/// </summary>
		xwrIncompleteWrite = 300,
		xwrInvalidSignature,
		xwrInvalidCentralOffset, 
		xwrInvalidLocalOffset, 
		xwrInvalidDescriptorOffset,
		xwrJunkInZip, 
		xwrSecurityNotSupported, 
		xwrSecurityGet, 
		xwrSecuritySet, 
		xwrSecuritySize, 
		xwrSecurityVersion, 
		xwrSecurityUnknownCompression, 
		xwrSecurityData,
		xwrUnicodeSize, 
		xwrUnicodeData, 
		xwrExtraHeaderSize, 
		xwrTimeStampSize, 
		xwrTimeStampFlags, 
		xwrFileTimesSize, 
		xwrInvalidFileCount,
		xwrFileAlreadyOpenWrite, 
		/// <summary>
		/// This explicit value skips 321 and 322, and the members after it run from 324 to 329.
		/// </summary>
		xwrNoFilesMatched = 323, 
		xwrHeadersDiffer, 
		xwrZip64ExtraHeaderSize, 
		xwrInvalidZip64EndHeaderOffset, 
		xwrZip64FormatNotSupported, 
		xwrFilenameTooLong, 
		xwrAesVersion
	}
}
