/*
 * Fills the labels of several pre-load status screens with Russian or English text. These screens
 * cover no internet, a required update, a ban, a support form, an unavailable server, a slow
 * connection, a content download and server maintenance. Start checks the system language once and
 * then assigns every label. Each serialized Text field must therefore be assigned in the
 * inspector, or that assignment throws on a null reference.
 */
using UnityEngine;
using UnityEngine.UI;
using Utils;



public class InternetConnectionBeforeLoad : MonoBehaviour
{
    [SerializeField]
    private Text noInternetTitle;

    [SerializeField]
    private Text noInternetDesctiption;

    [SerializeField]
    private Text versionCheckTitle;

    [SerializeField]
    private Text versionCheckButton;

    [SerializeField]
    private Text bannedTitle;

    [SerializeField]
    private Text bannedButton;

    [SerializeField]
    private Text supportTitle;

    [SerializeField]
    private Text supportEmail;

    [SerializeField]
    private Text supportMessage;

    [SerializeField]
    private Text supportSendButton;

    [SerializeField]
    private Text noConnectionTitle;

    [SerializeField]
    private Text noConnectionDesctiption;

    [SerializeField]
    private Text slowConnectionTitle;

    [SerializeField]
    private Text slowConnectionDesctiption;

    [SerializeField]
    private Text slowConnectionButton;

    [SerializeField]
    private Text contentDownloadDesctiption;

    [SerializeField]
    private Text contentDownloadButton;

    [SerializeField]
    private Text serverMaintenanceTitle;

    [SerializeField]
    private Text serverMaintenanceDescription;

    /// <summary>
    /// Set once in Start. A language change after that point is not picked up, because the labels
    /// are not refreshed.
    /// </summary>
    private bool isRussian;

    private void Start()
    {
        isRussian = LanguageHelper.IsRussianSystemLanguage();
        SetLocalisation();
    }

    /// <summary>
    /// Every label gets exactly one of two literals, and any system language other than Russian
    /// gets the English text.
    /// </summary>
    private void SetLocalisation()
    {
        noInternetTitle.text = isRussian ? "Отсутсвует интернет соединение" : "No internet connection available";
        noInternetDesctiption.text = isRussian ? "Игра автоматически продолжится, когда появится сеть" : "The game will automatically continue when the network appears";

        versionCheckTitle.text = isRussian ? "Необходимо скачать новую версию игры" : "You must download the new version of the game";
        versionCheckButton.text = isRussian ? "Скачать" : "Download";

        bannedTitle.text = isRussian ? "Вы забанены" : "You are banned";
        // The banned screen's button and the support screen's title share the same English text.
        bannedButton.text = isRussian ? "Связаться с тех поддержкой" : "Contact Support";

        supportTitle.text = isRussian ? "Техническая поддержка" : "Contact Support";
        supportEmail.text = isRussian ? "Ваш email адрес" : "Your email address";
        supportMessage.text = isRussian ? "Сообщение" : "Message";
        supportSendButton.text = isRussian ? "Отправить" : "Send";

        noConnectionTitle.text = isRussian ? "Cервер недоступен" : "Server is unavailable";
        noConnectionDesctiption.text = isRussian ? "попробуйте зайти позже" : "try to enter later";

        slowConnectionTitle.text = isRussian ? "медленное интернет соединение" : "slow internet connection";
        slowConnectionDesctiption.text = isRussian ? "обнаружено медленное интернет соединение, время скачивания данных и загрузки могут быть увеличены" : "slow internet connection is detected, the downloading time and loading time can be increased";
        slowConnectionButton.text = isRussian ? "подтвердить" : "ok";

        // The embedded newline makes the download description render on two lines in both
        // languages.
        contentDownloadDesctiption.text = isRussian ? "Необходимо скачать дополнительный контент\nСоветуем использовать WI-FI" : "Need to download additional content\n We recommend connection via WIFI";
        contentDownloadButton.text = isRussian ? "Скачать" : "Download";

        // The maintenance labels follow the same two-language rule as every other label above.
        serverMaintenanceTitle.text = isRussian ? "Серверные работы" : "Server Maintenance";
        serverMaintenanceDescription.text = isRussian ? "Проводятся серверные работы, попробуйте зайти позже" : "Sorry the servers are under maintenance,please try later";
    }
}
