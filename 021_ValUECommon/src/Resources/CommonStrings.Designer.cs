namespace ValUE.Common.Resources
{
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл ответов .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class CommonStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommonStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValUE.Common.Resources.CommonStrings", typeof(CommonStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Переопределяет свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #ValUe.
        /// </summary>
        public static string Aaylon {
            get {
                return ResourceManager.GetString("Aaylon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не выбран банк для обновления. Для устройства семейства 7000 обновление производится только для банка 0..
        /// </summary>
        public static string BankIsNotSelected {
            get {
                return ResourceManager.GetString("BankIsNotSelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Com.
        /// </summary>
        public static string Com {
            get {
                return ResourceManager.GetString("Com", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конфигурация прошивки на HW настройках.
        /// </summary>
        public static string ConfiguredByHwStraps {
            get {
                return ResourceManager.GetString("ConfiguredByHwStraps", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы действительно желаете очистить образ на данном банке на устройстве family 5500/3800/7000/2000?.
        /// </summary>
        public static string ConfirmEraseImage {
            get {
                return ResourceManager.GetString("ConfirmEraseImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вы действительно желаете очистить образы на всех банках на устройстве family 5500/3800/7000/2000?.
        /// </summary>
        public static string ConfirmEraseImages {
            get {
                return ResourceManager.GetString("ConfirmEraseImages", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Подключен.
        /// </summary>
        public static string Connected {
            get {
                return ResourceManager.GetString("Connected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Connected and wait state.
        /// </summary>
        public static string ConnectedAndWaitState {
            get {
                return ResourceManager.GetString("ConnectedAndWaitState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DAN.
        /// </summary>
        public static string Dan {
            get {
                return ResourceManager.GetString("Dan", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DisableGuiMessage_FeatureIsNotSupported.
        /// </summary>
        public static string DisableGuiMessage_FeatureIsNotSupported {
            get {
                return ResourceManager.GetString("DisableGuiMessage_FeatureIsNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DisableGuiMessage_FeatureIsNotSupported_DeviceInSwProtocolState.
        /// </summary>
        public static string DisableGuiMessage_FeatureIsNotSupported_DeviceInSwProtocolState {
            get {
                return ResourceManager.GetString("DisableGuiMessage_FeatureIsNotSupported_DeviceInSwProtocolState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DisableGuiMessage_FeatureIsNotSupported_DeviceInWaitForHostMode.
        /// </summary>
        public static string DisableGuiMessage_FeatureIsNotSupported_DeviceInWaitForHostMode {
            get {
                return ResourceManager.GetString("DisableGuiMessage_FeatureIsNotSupported_DeviceInWaitForHostMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DisableGuiMessage_FeatureIsNotSupported_DeviceNotInSwProtocolState.
        /// </summary>
        public static string DisableGuiMessage_FeatureIsNotSupported_DeviceNotInSwProtocolState {
            get {
                return ResourceManager.GetString("DisableGuiMessage_FeatureIsNotSupported_DeviceNotInSwProtocolState", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DisableGuiMessage_InvalidXml.
        /// </summary>
        public static string DisableGuiMessage_InvalidXml {
            get {
                return ResourceManager.GetString("DisableGuiMessage_InvalidXml", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DisableGuiMessage_RemoteDevicesIsNotSupported.
        /// </summary>
        public static string DisableGuiMessage_RemoteDevicesIsNotSupported {
            get {
                return ResourceManager.GetString("DisableGuiMessage_RemoteDevicesIsNotSupported", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DisableGuiMessage_SupportedOnlyI2C.
        /// </summary>
        public static string DisableGuiMessage_SupportedOnlyI2C {
            get {
                return ResourceManager.GetString("DisableGuiMessage_SupportedOnlyI2C", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DisableGuiMessage_UnsupportedFamily.
        /// </summary>
        public static string DisableGuiMessage_UnsupportedFamily {
            get {
                return ResourceManager.GetString("DisableGuiMessage_UnsupportedFamily", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на #DisableGuiMessage_WhileProgrammerIsRunning.
        /// </summary>
        public static string DisableGuiMessage_WhileProgrammerIsRunning {
            get {
                return ResourceManager.GetString("DisableGuiMessage_WhileProgrammerIsRunning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отключен.
        /// </summary>
        public static string Disconnected {
            get {
                return ResourceManager.GetString("Disconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ethernet.
        /// </summary>
        public static string Ethernet {
            get {
                return ResourceManager.GetString("Ethernet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Firmware Files.
        /// </summary>
        public static string FirmwareFiles {
            get {
                return ResourceManager.GetString("FirmwareFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Firmware Files (*.bin).
        /// </summary>
        public static string FirmwareFilesBin {
            get {
                return ResourceManager.GetString("FirmwareFilesBin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Peripheral-side I2C address mappings cannot be changed. Only Window 0 is enabled..
        /// </summary>
        public static string I2cCanNotChangeDefaultMappings {
            get {
                return ResourceManager.GetString("I2cCanNotChangeDefaultMappings", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Локальный.
        /// </summary>
        public static string Local {
            get {
                return ResourceManager.GetString("Local", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Change protocol.
        /// </summary>
        public static string Log_ChangeProtocol {
            get {
                return ResourceManager.GetString("Log_ChangeProtocol", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device was disconnected from the server.
        /// </summary>
        public static string Log_Closed {
            get {
                return ResourceManager.GetString("Log_Closed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device was added to tree.
        /// </summary>
        public static string Log_DeviceAdded {
            get {
                return ResourceManager.GetString("Log_DeviceAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device already exists on this branch.
        /// </summary>
        public static string Log_DeviceAlreadyExists {
            get {
                return ResourceManager.GetString("Log_DeviceAlreadyExists", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device was removed from tree.
        /// </summary>
        public static string Log_DeviceDeleted {
            get {
                return ResourceManager.GetString("Log_DeviceDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device monitoring operation.
        /// </summary>
        public static string Log_DeviceMonitoringOperation {
            get {
                return ResourceManager.GetString("Log_DeviceMonitoringOperation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Device programming operation.
        /// </summary>
        public static string Log_DeviceProgrammingOpertion {
            get {
                return ResourceManager.GetString("Log_DeviceProgrammingOpertion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server was added.
        /// </summary>
        public static string Log_ServerAdded {
            get {
                return ResourceManager.GetString("Log_ServerAdded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Server was removed.
        /// </summary>
        public static string Log_ServerDeleted {
            get {
                return ResourceManager.GetString("Log_ServerDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Long.
        /// </summary>
        public static string LongLogFormat {
            get {
                return ResourceManager.GetString("LongLogFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на MAC.
        /// </summary>
        public static string MAC {
            get {
                return ResourceManager.GetString("MAC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начальный адрес должнен быть меньше ELA!.
        /// </summary>
        public static string Msg_AddrMustBeLess {
            get {
                return ResourceManager.GetString("Msg_AddrMustBeLess", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при подтверждении микросхемы (проверьте эхо на линии Tx)!.
        /// </summary>
        public static string Msg_ChipConfirmationError {
            get {
                return ResourceManager.GetString("Msg_ChipConfirmationError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Данные не выровнены!.
        /// </summary>
        public static string Msg_DataNotAligned {
            get {
                return ResourceManager.GetString("Msg_DataNotAligned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение ELA больше, чем 0xFFFF!.
        /// </summary>
        public static string Msg_ELAisTooBig {
            get {
                return ResourceManager.GetString("Msg_ELAisTooBig", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Конец файла не найден!.
        /// </summary>
        public static string Msg_EofNotFund {
            get {
                return ResourceManager.GetString("Msg_EofNotFund", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ошибка при разборе файла данных.
        ///Попробуйте другой файл..
        /// </summary>
        public static string Msg_ErrorParsingFile {
            get {
                return ResourceManager.GetString("Msg_ErrorParsingFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер файла слишком большой!.
        /// </summary>
        public static string Msg_FileIsTooLong {
            get {
                return ResourceManager.GetString("Msg_FileIsTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимое значение байт count!.
        /// </summary>
        public static string Msg_InvalidByteCount {
            get {
                return ResourceManager.GetString("Msg_InvalidByteCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимая строка контрольной суммы!.
        /// </summary>
        public static string Msg_InvalidChecksum {
            get {
                return ResourceManager.GetString("Msg_InvalidChecksum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимый первый символ файла!.
        /// </summary>
        public static string Msg_InvalidFistChar {
            get {
                return ResourceManager.GetString("Msg_InvalidFistChar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина строки не равна 32!.
        /// </summary>
        public static string Msg_InvalidLength {
            get {
                return ResourceManager.GetString("Msg_InvalidLength", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Недопустимая строка контрольной суммы UPT!.
        /// </summary>
        public static string Msg_InvalidUptChecksum {
            get {
                return ResourceManager.GetString("Msg_InvalidUptChecksum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Неверный текущий контекст!.
        /// </summary>
        public static string Msg_InvalIhexCurContext {
            get {
                return ResourceManager.GetString("Msg_InvalIhexCurContext", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Значение начального адреса не равно 0!.
        /// </summary>
        public static string Msg_IsNotELA {
            get {
                return ResourceManager.GetString("Msg_IsNotELA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не шестнадцатеричная цифра!.
        /// </summary>
        public static string Msg_NonHexDigit {
            get {
                return ResourceManager.GetString("Msg_NonHexDigit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина файла не 32 бита ??. Длина строки должна быть кратна 4..
        /// </summary>
        public static string Msg_NotMultipleOf4 {
            get {
                return ResourceManager.GetString("Msg_NotMultipleOf4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Длина файла не равна 32 символам!.
        ///Длина файла должна быть кратна 32..
        /// </summary>
        public static string Msg_NotMultipleOfLineLen {
            get {
                return ResourceManager.GetString("Msg_NotMultipleOfLineLen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет строки заголовка UPT!.
        /// </summary>
        public static string Msg_NoUptHeader {
            get {
                return ResourceManager.GetString("Msg_NoUptHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не поддерживаемый формат файла!.
        /// </summary>
        public static string Msg_UnsupportedFileFormat {
            get {
                return ResourceManager.GetString("Msg_UnsupportedFileFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Не применимо.
        /// </summary>
        public static string NA {
            get {
                return ResourceManager.GetString("NA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Настройка NoDynamicSize&gt;.
        /// </summary>
        public static string NoDynamicSize {
            get {
                return ResourceManager.GetString("NoDynamicSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет ошибок.
        /// </summary>
        public static string NoError {
            get {
                return ResourceManager.GetString("NoError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет.
        /// </summary>
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на None.
        /// </summary>
        public static string NoneLogFormat {
            get {
                return ResourceManager.GetString("NoneLogFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Нет RTS.
        /// </summary>
        public static string NoRts {
            get {
                return ResourceManager.GetString("NoRts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция не выполнена.
        /// </summary>
        public static string OperationFailed {
            get {
                return ResourceManager.GetString("OperationFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Операция выполнена успешно.
        /// </summary>
        public static string OperationSucceeded {
            get {
                return ResourceManager.GetString("OperationSucceeded", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на При выбранной опции verify after program запись недоступна без полной очистки микросхемы. 
        ///Продолжить операцию программирования?.
        /// </summary>
        public static string ProgrammingWithoutErase_Warning {
            get {
                return ResourceManager.GetString("ProgrammingWithoutErase_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Удаленный.
        /// </summary>
        public static string Remote {
            get {
                return ResourceManager.GetString("Remote", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Перезапишите оба образа одновременно.
        ///Используйте Multibank Programming GUI, чтобы разрешить запись в файлы XIP /или EXEC-IN-PLACE. Файл при записи должен полностью заменить предыдущий образ..
        /// </summary>
        public static string ResetWithProgramming {
            get {
                return ResourceManager.GetString("ResetWithProgramming", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Запущен.
        /// </summary>
        public static string Running {
            get {
                return ResourceManager.GetString("Running", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на RX.
        /// </summary>
        public static string RX {
            get {
                return ResourceManager.GetString("RX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Short.
        /// </summary>
        public static string ShortLogFormat {
            get {
                return ResourceManager.GetString("ShortLogFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Пожалуйста, проверьте еще раз операции, которые вы хотите выполнить. Убедитесь, что тактовая частота SPI установлен на то наименьшее значение поддерживаемую вашим устройством..
        /// </summary>
        public static string SPIWarnMessage {
            get {
                return ResourceManager.GetString("SPIWarnMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на TX.
        /// </summary>
        public static string TX {
            get {
                return ResourceManager.GetString("TX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на UART.
        /// </summary>
        public static string Uart {
            get {
                return ResourceManager.GetString("Uart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Update Files.
        /// </summary>
        public static string UpdateFiles {
            get {
                return ResourceManager.GetString("UpdateFiles", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на USB.
        /// </summary>
        public static string Usb {
            get {
                return ResourceManager.GetString("Usb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Version 1.
        /// </summary>
        public static string Version1 {
            get {
                return ResourceManager.GetString("Version1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Version 2.
        /// </summary>
        public static string Version2 {
            get {
                return ResourceManager.GetString("Version2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VS 010.
        /// </summary>
        public static string VS010 {
            get {
                return ResourceManager.GetString("VS010", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VS 100.
        /// </summary>
        public static string VS100 {
            get {
                return ResourceManager.GetString("VS100", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VS 2000.
        /// </summary>
        public static string VS2000 {
            get {
                return ResourceManager.GetString("VS2000", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VS 2005.
        /// </summary>
        public static string VS2005 {
            get {
                return ResourceManager.GetString("VS2005", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VS 2010.
        /// </summary>
        public static string VS2010 {
            get {
                return ResourceManager.GetString("VS2010", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VS 2110.
        /// </summary>
        public static string VS2110 {
            get {
                return ResourceManager.GetString("VS2110", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VS 2130.
        /// </summary>
        public static string VS2130 {
            get {
                return ResourceManager.GetString("VS2130", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на VS 2310.
        /// </summary>
        public static string VS2310 {
            get {
                return ResourceManager.GetString("VS2310", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбранная прошивка отличается от той что есть в устройстве. Перезаписать прошивку?.
        /// </summary>
        public static string WantToReplace {
            get {
                return ResourceManager.GetString("WantToReplace", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выбранные прошивки: &quot;{0}&quot;и &quot;{1}&quot; отличаются от тех что есть в устройстве. Перезаписать прошивку?.
        /// </summary>
        public static string WantToReplaceMultibank {
            get {
                return ResourceManager.GetString("WantToReplaceMultibank", resourceCulture);
            }
        }
    }
}
