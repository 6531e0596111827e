#pragma warning disable CS1591

namespace WelneLor {
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window, System.Windows.Markup.IComponentConnector {
        internal void InitBindings() {
            if (telveVia.MsIsInstalled) {
                msNetworkAdapterCombo.DisplayMemberPath = "DisplayString";
                msNetworkAdapterCombo.SelectedValuePath = "Id";
                msNetworkAdapterCombo.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("MsNetAdapters") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                });
                msNetworkAdapterCombo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, new System.Windows.Data.Binding("MsSelectedNetAdapterId") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("MsRemotingPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msRelayCodeText.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("MsWsRelayCode") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                });
                msDiscTimeoutSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("MsDiscoveryTimeoutSeconds") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msDiscBroadCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsDiscoveryBroadcast") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msDiscPingCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsICMPDiscovery") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msDiscPingSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("MsICMPDiscoveryTimeout") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msDiscTcpCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsTCPDiscovery") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msDiscAutoCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsAutoDiscovery") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msDiscAutoIntSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("MsDiscoveryIntervalSeconds") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msHideGroupedRootClientEntries.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsHideGroupedRootClientEntries") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvRpcSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("MsAgentRpcTimeoutSeconds") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvWOLPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("MsWOLPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvBootSrvrCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsBootServerEnabled") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvTftpText.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("MsTFTPHost") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvFtpSrvrEnableCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsTFTPServerEnabled") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvTftpServerPathText.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("MsTFTPRootPath") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvTftpTimeoutSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("MsTFTPTimeoutSeconds") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvMtuTextSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("MsTFTPMtu") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvAllowFileUploadCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsTFTPAllowWrite") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvFileOverwriteCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsTFTPAllowOverwrite") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvLogLvlComboBox.DisplayMemberPath = "Display";
                msAdvLogLvlComboBox.SelectedValuePath = "Value";
                msAdvLogLvlComboBox.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("MsLogItems") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                });
                msAdvLogLvlComboBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, new System.Windows.Data.Binding("MsLoggingLevel") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                imageStoreSharePath.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("ImageStoreSharePath") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                imageStoreUsername.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("ImageStoreUsername") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                imageStorePassword.SetBinding(Secure.PasswordProperty, new System.Windows.Data.Binding("ImageStorePassword") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                imageStorePasswordConfirm.SetBinding(Secure.PasswordProperty, new System.Windows.Data.Binding("ImageStorePasswordConfirm") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                imageStorePasswordConfirmWarning.SetBinding(System.Windows.UIElement.VisibilityProperty, new System.Windows.Data.Binding("ImageStorePasswordConfirmWarning") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                });
                msVersionText.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("MsPackageVersion") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                });
                msAdvBypassProxyCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsBypassProxy") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvAllowTLS1CheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsAllowTls1") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msAdvAllowTLS11CheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("MsAllowTls11") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                msNetFwTimeoutSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("MsFwTimeoutMinutes") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
            }
            if (telveVia.McIsInstalled) {
                mcManagerHostCombo.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("McMgrHistory") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                mcManagerHostCombo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new System.Windows.Data.Binding("McMgrHost") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                mcManagerHostCombo.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(this.McManagerHostCombo_TextChanged));
                mcManagerPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("McMgrPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                mcRefreshIntSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("McRefreshIntervalSeconds") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                mcShowClientConfigCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("McShowClientConfig") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                mcVersionText.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("McPackageVersion") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                });
            }
            if (telveVia.CcIsInstalled) {
                ccPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("CcPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccRelayCodeText.SetBinding(System.Windows.Controls.TextBox.TextProperty, new System.Windows.Data.Binding("CcRelayCode") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccLogLvlComboBox.DisplayMemberPath = "Display";
                ccLogLvlComboBox.SelectedValuePath = "Value";
                ccLogLvlComboBox.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("CcLogItems") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                });
                ccLogLvlComboBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedValueProperty, new System.Windows.Data.Binding("CcLoggingLevel") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccWcAddressCombo.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("CcWcHistory") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccWcAddressCombo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new System.Windows.Data.Binding("CcWcAddress") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccWcAddressCombo.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(this.CcWebConsoleCombo_TextChanged));
                ccWcPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("CcWcPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccWcDisableExternal.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("CcWcDisableExternal") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccWcEnableInternal.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("CcWcEnableInternal") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccWcInternalPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("CcWcInternalPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccManagerHostCombo.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("CcMgrHistory") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccManagerHostCombo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new System.Windows.Data.Binding("CcMgrHost") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccManagerHostCombo.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(this.CcManagerHostCombo_TextChanged));
                ccManagerPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("CcMgrPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccVersionText.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("CcPackageVersion") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                });
                ccAdvAllowTLS1CheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("CcAllowTls1") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccAdvAllowTLS11CheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("CcAllowTls11") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccAdvDisableWeakCiphersCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("CcDisableWeakCiphers") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccEnableOnDemandPort.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("CcEnableOnDemandPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccOnDportStartSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("CcOnDportStart") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccOnDportCountSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("CcOnDportCount") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccOnDtimoutSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("CcOnDtimeout") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                ccEnableCAA.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("CcEnableCAA") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
            }
            if (telveVia.WcIsInstalled) {
                wcPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("WcPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcIPAttemptsSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("WcIPMaxFailedAttempts") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcUserAttemptsSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("WcUserMaxFailedAttempts") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcIPLockoutSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("WcIPLockTimeMinutes") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcUserLockoutSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("WcUserLockTimeMinutes") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcPrivateInactivitySpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("WcPrivateActivityTimerMinutes") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcPublicInactivitySpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("WcPublicActivityTimerMinutes") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcManagerHostCombo.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("WcMgrHistory") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcManagerHostCombo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new System.Windows.Data.Binding("WcMgrHost") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcManagerHostCombo.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(this.WcManagerHostCombo_TextChanged));
                wcManagerPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("WcMgrPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcAdvCcSrvrCheckBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, new System.Windows.Data.Binding("WcCcUseCustom") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcCcHostCombo.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, new System.Windows.Data.Binding("WcCcHistory") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcCcHostCombo.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new System.Windows.Data.Binding("WcCcHost") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcCcHostCombo.AddHandler(System.Windows.Controls.Primitives.TextBoxBase.TextChangedEvent, new System.Windows.Controls.TextChangedEventHandler(this.WcCcHostCombo_TextChanged));
                wcCcPortSpinner.SetBinding(Xceed.Wpf.Toolkit.Primitives.UpDownBase<System.Nullable<float>>.ValueProperty, new System.Windows.Data.Binding("WcCcPort") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.TwoWay,
                });
                wcVersionText.SetBinding(System.Windows.Controls.TextBlock.TextProperty, new System.Windows.Data.Binding("WcPackageVersion") {
                    Source = telveVia,
                    Mode = System.Windows.Data.BindingMode.OneWay,
                });
            }
        }
        
        internal void InitTabs() {
            msTab.IsEnabled = telveVia.MsIsInstalled;
            mcTab.IsEnabled = telveVia.McIsInstalled;
            ccTab.IsEnabled = telveVia.CcIsInstalled;
            wcTab.IsEnabled = telveVia.WcIsInstalled;
            msRelayCodeToClipboardButton.Visibility = System.Windows.Visibility.Hidden;
            if ((argSetTabIndex != -1)) {
                menuTabControl.SelectedIndex = argSetTabIndex;
                if ((msCurrSelectedIndex < 0)) {
                    msTabControl.SelectedIndex = 0;
                    return;
                }
                msTabControl.SelectedIndex = msCurrSelectedIndex;
                return;
            }
            if ((msPrevSelectedIndex != -1)) {
                msTabControl.SelectedIndex = msCurrSelectedIndex;
                return;
            }
            if (telveVia.MsIsInstalled) {
                menuTabControl.SelectedIndex = 1;
                return;
            }
            if (telveVia.McIsInstalled) {
                menuTabControl.SelectedIndex = 2;
                return;
            }
            if (telveVia.CcIsInstalled) {
                menuTabControl.SelectedIndex = 3;
                return;
            }
            if (telveVia.WcIsInstalled) {
                menuTabControl.SelectedIndex = 4;
                return;
            }
            menuTabControl.SelectedIndex = 0;
        }
        
        private void TelveVia_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e) {
            try {
                if ((this.isSaving == false)) {
                    string propName = e.PropertyName;
                }
            }
            catch (System.Exception ex) {
                ShowErrorDialog("Property Change Error", ("There was an error while detecting the changes to the settings.\nError: " + ex.ToString()), "", false);
            }
        }
        
        public void CheckArgTabOverride() {
            string[] args = System.Environment.GetCommandLineArgs();
            foreach (string arg in args) {
                if (System.Text.RegularExpressions.Regex.IsMatch(arg, "^(?:-{1,2}|/)(in|install)$")) {
                    this.isInstall = true;
                }
                if (System.Text.RegularExpressions.Regex.IsMatch(arg, "(?:-{1,2}|/)(uf|updatefw)")) {
                    this.isUpdateFwOnly = true;
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(arg, "(?:-{1,2}|/)(ms|managerserver)")) {
                    argSetTabIndex = 1;
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(arg, "(?:-{1,2}|/)(is|imagestore)")) {
                    argSetTabIndex = 1;
                    msCurrSelectedIndex = 3;
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(arg, "(?:-{1,2}|/)(mc|managerconsole)")) {
                    argSetTabIndex = 2;
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(arg, "(?:-{1,2}|/)(cc|cloudconnector)")) {
                    argSetTabIndex = 3;
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(arg, "(?:-{1,2}|/)(wc|webconsole)")) {
                    argSetTabIndex = 4;
                }
                else if (System.Text.RegularExpressions.Regex.IsMatch(arg, "(?:-{1,2}|/)(info).*")) {
                    argSetTabIndex = 5;
                }
            }
        }
        
        public async System.Threading.Tasks.Task<bool> CopyUIElementToClipboard(System.Windows.FrameworkElement element) {
            try {
                try {
                    SystemInfo_ToggleButtons(false);
                    await LoadingSystemInfo(true, "Generating Image...", true, "left", 0.25, 50, true);
                    await System.Threading.Tasks.Task.Delay(1000);
                    await System.Threading.Tasks.Task.Run(() => {
                        System.Windows.Application.Current.Dispatcher.Invoke(() => {
                            double actualWidth = element.ActualWidth;
                            double actualHeight = element.ActualHeight;
                            int padding = 25;
                            System.Windows.Media.Imaging.RenderTargetBitmap renderBitmap = new System.Windows.Media.Imaging.RenderTargetBitmap(((int)(System.Math.Round(actualWidth)) + padding), ((int)(System.Math.Round(actualHeight)) + padding), 96, 96, System.Windows.Media.PixelFormats.Default);

                            System.Windows.Media.DrawingVisual drawingVisual = new System.Windows.Media.DrawingVisual();
                            using (System.Windows.Media.DrawingContext drawingContext = drawingVisual.RenderOpen()) {
                                System.Windows.Media.VisualBrush visualBrush = new System.Windows.Media.VisualBrush(element);
                                drawingContext.DrawRectangle(visualBrush, null, new System.Windows.Rect(new System.Windows.Point(10d, 10d), new System.Windows.Size(((int)(System.Math.Round(actualWidth))), ((int)(System.Math.Round(actualHeight))))));
                            }

                            renderBitmap.Render(drawingVisual);

                            System.Windows.Clipboard.SetImage(renderBitmap);
                        });
                    });
                }
                catch (System.Exception ex) {
                    ShowErrorDialog("System Info", ("There was an error while gathering the system information.\r\nError: " + ex.ToString()), "OK", false);
                }
            }
            finally {
                await LoadingSystemInfo(false, "Copied to clipboard!", false, "left", 0.25, 2000, false);
                loadingText_sysInfo.Text = "";
                SystemInfo_ToggleButtons(true);
            }
            return true;
        }
    }
}
