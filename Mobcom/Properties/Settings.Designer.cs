namespace Mobcom.Properties
{
    /// <summary>
    /// Configurações do MobCom (seção applicationSettings do Web.config).
    /// </summary>
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SOLUS")]
        public string DataBaseName
        {
            get { return ((string)(this["DataBaseName"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("127.0.0.1")]
        public string DataBaseServer
        {
            get { return ((string)(this["DataBaseServer"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("mobcom")]
        public string DataBaseUser
        {
            get { return ((string)(this["DataBaseUser"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string DataBasePassword
        {
            get { return ((string)(this["DataBasePassword"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool VendeProdutoPrecoWeb
        {
            get { return ((bool)(this["VendeProdutoPrecoWeb"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool PermiteAdicionarObsItemDigitada
        {
            get { return ((bool)(this["PermiteAdicionarObsItemDigitada"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool ExibePrecoVenda
        {
            get { return ((bool)(this["ExibePrecoVenda"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MenuItemRealizarPedidoHabilitado
        {
            get { return ((bool)(this["MenuItemRealizarPedidoHabilitado"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MenuItemConsultarMesaHabilitado
        {
            get { return ((bool)(this["MenuItemConsultarMesaHabilitado"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MenuItemMapaMesaHabilitado
        {
            get { return ((bool)(this["MenuItemMapaMesaHabilitado"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool MenuItemEmitirListaHabilitado
        {
            get { return ((bool)(this["MenuItemEmitirListaHabilitado"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("MobComPedeMais16")]
        public string KcmsSecretKey
        {
            get { return ((string)(this["KcmsSecretKey"])); }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("PedeMaisVetor16b")]
        public string KcmsIv
        {
            get { return ((string)(this["KcmsIv"])); }
        }
    }
}
