namespace KeycodeEditor
{
    /// <summary>
    /// A product that keycodes can be issued for, identified by the product ID that a keycode names.
    /// </summary>
    class RegistryKeyInfo
    {
        public string m_productId { get; set; }

        public RegistryKeyInfo(string productId)
        {
            m_productId = productId;
        }
    }
}
