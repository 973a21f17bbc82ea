// Stand-in for Xamarin.Essentials (device features). The served package's netstandard build throws
// for every device call, and this machine has no device: only the members the app calls. What the
// device would show (share sheet, mail composer, browser) is written to standard output; the photo
// picker returns the picture file named by STUB_PICK_PHOTO (unset or empty: null, as on cancel).
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class DeviceDisplay
    {
        public static bool KeepScreenOn { get; set; }
    }

    public class FeatureNotSupportedException : NotSupportedException { }

    public class MediaPickerOptions
    {
        public string Title { get; set; }
    }

    public class FileResult
    {
        readonly string path;
        internal FileResult(string path) => this.path = path;
        public Task<Stream> OpenReadAsync() => Task.FromResult<Stream>(File.OpenRead(path));
    }

    public static class MediaPicker
    {
        public static Task<FileResult> PickPhotoAsync(MediaPickerOptions options = null)
        {
            var path = Environment.GetEnvironmentVariable("STUB_PICK_PHOTO");
            return Task.FromResult(string.IsNullOrEmpty(path) ? null : new FileResult(path));
        }
    }

    public class ShareTextRequest
    {
        public string Text { get; set; }
        public string Title { get; set; }
        public string Subject { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"Share: {request.Title}\nSubject: {request.Subject}\n{request.Text}");
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }
        public string Body { get; set; }
        public List<string> To { get; set; }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Console.WriteLine($"Email to: {string.Join(", ", message.To ?? new List<string>())}\nSubject: {message.Subject}\n{message.Body}");
            return Task.CompletedTask;
        }
    }

    public static class Browser
    {
        public static Task OpenAsync(Uri uri)
        {
            Console.WriteLine($"Browser: {uri}");
            return Task.CompletedTask;
        }
    }
}
