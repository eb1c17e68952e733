namespace Aip.Service.Aip.Models
{
    /// <summary>
    /// A protection template of the tenant, as AipUtils.TemplateToAip converts it.
    /// </summary>
    public class AipTemplate
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
    }
}
