/*
 * Declares the shapes for resolution lists and their attachments, where Newtonsoft attributes map
 * the server's JSON keys onto differently named properties. It also declares EwidencjaModel, a
 * flat row for display. Both Root classes share one envelope: a status string and a tab array of
 * items.
 */
using Newtonsoft.Json;

namespace Elmevo.ViewModel
{
    public class ResolutionAttachmentsRoot
    {
        public string status { get; set; }
        public ResolutionAttachmentModel[] tab { get; set; }
    }

    public class ResolutionAttachmentModel
    {
        /// <summary>
        /// JsonProperty binds the JSON key id to attachmentId, so renaming the C# property does not
        /// affect reading, but changing the attribute text does.
        /// </summary>
        [JsonProperty("id")]
        public string attachmentId { get; set; }

        [JsonProperty("NazwaDokumentu")]
        public string attachmentName { get; set; }
    }
    public class ResolutionsRoot
    {
        public string status { get; set; }
        public ResolutionModel[] tab { get; set; }
    }

    public class ResolutionModel
    {
        [JsonProperty("id_uchwaly")]
        public string resolutionId { get; set; }

        [JsonProperty("temat_uchwaly")]
        public string resolutionTitle { get; set; }

        [JsonProperty("tresc_uchwaly")]
        public string resolutionContent { get; set; }

        [JsonProperty("data_uchwaly")]
        public string resolutionDate { get; set; }
    }
    /// <summary>
    /// A list row whose colour, font, icon and flag fields are plain settable values;
    /// IsCommentVisible is its only computed member.
    /// </summary>
    public class EwidencjaModel
    {
        public string Name { get; set; }
        public string Place { get; set; }
        public string Place2 { get; set; }
        public string Start_data { get; set; }
        public string Start_godzina { get; set; }
        public string End_data { get; set; }
        public string End_godzina { get; set; }
        public int OkIcon { get; set; }
        public int NoIcon { get; set; }
        public bool ShowIcon { get; set; } = false;
        public bool Canceled { get; set; } = false;
        public Color RowColor { get; set; }
        public string Get_Counter { get; set; }
        public string Shot_Counter { get; set; }
        public string Comments { get; set; }
        public string Type { get; set; }
        public string Font { get; set; }
        public FontAttributes FontAttrib { get; set; }
        public TimeSpan Hour_End { get; set; }
        public DateTime Date_End { get; set; }
        public string Nazwa_Low_Miejsce { get; set; }
        public string Miejsce_Pol { get; set; }
        /// <summary>
        /// False for null and empty Comments alike; any other text, even a single space, makes it
        /// true.
        /// </summary>
        public bool IsCommentVisible => !string.IsNullOrEmpty(Comments);

        public string Login { get; set; }

        public string Pozyskanie { get; set; }
    }
}
