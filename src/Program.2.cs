using System;
using System.Configuration;
using System.Json;
using System.Windows;
using System.Windows.Forms;


namespace FTPSimple
{
	public enum CommandCode { None, Help, Setting, Lang, UploadFile, UploadDirectory, DownloadFile, DownloadDirectory }
	public enum LangEnum { Auto = 0, Chinese, English, French, German, Italian }
}


namespace System.Json
{
    public enum JsonType { String, Number, Object, Array, Boolean }
}
