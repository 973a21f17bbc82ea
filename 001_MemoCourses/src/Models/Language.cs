namespace MemoCourses.Models
{
    /// <summary>
    /// A language of the picker: its shown name and its culture code ("fr", "it", "en").
    /// </summary>
    public class Language
    {
        public string Name { get; set; }
        public string CI { get; set; }

        public Language(string name, string ci)
        {
            Name = name;
            CI = ci;
        }
    }
}
