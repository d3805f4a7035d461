/*
 * Declares the handler signature for download-progress notifications carrying a
 * DownloadProgressEvent.
 */
using UpdateHandler.Models;
namespace UpdateHandler{
	public delegate void AppDownloadProgressEvent(object source, DownloadProgressEvent e);
}
