/*
 * Backs the watermark dialog, where every settings change builds a new PdfStamp and the overridden
 * SetProperty queues it for preview. A background loop started in the constructor takes the newest
 * queued stamp and applies it to a one-page copy of the first selected file. It renders that page
 * to PNG and shows it through PreviewImage on the UI dispatcher. PreviewTaskList is shared between
 * the UI thread and that loop, guarded by LockObject. Confirming calls AddStamp with a value other
 * than "true", which stops the loop, cancels any running preview and hands every item to the
 * conversion channel.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using PDFConvert.Common;
using PDFConvert.Common.Converters;
using PDFConvert.Common.Models;
using ValdeLia.Helper;
using ValdeLia.Utility.SoftUtility;
using ValdeLia.Utility.General;
using ValdeLia.UserControls;
using PDFConvert.Common.Enums;
using System.Threading.Tasks;
using System.Drawing;
using System.IO;
using System.Threading;
using Microsoft.Win32;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PDFConvert.Dialog
{
	public class DlgPdfStampViewModel : ViewModelBase
	{
		public DlgPdfStampViewModel(ItemInfomation[] itemInfos, Window win)
		{
			ItemInfos = itemInfos;
			m_Window = win;

			AddStampCommand = new Commands<string>(AddStamp);
			SeleteImageCommand = new Commands<object>(SeleteImage);

			// Starts the preview loop, which runs until IsRunTask turns false; that happens only
			// when real stamping starts in AddStamp.
			Task.Factory.StartNew(Run);
		}

		/// <summary>
		/// Checks the image radio button that sent the command, then lets the user pick one
		/// picture. Assigning ImageStamp goes through SetProperty, so it also queues a new preview.
		/// </summary>
		void SeleteImage(object sender)
		{
			if (sender is ImagesRadioButton rdo)
			{
				rdo.IsChecked = true;
			}
			OpenFileDialog dialog = new OpenFileDialog
			{
				Multiselect = false,
				Filter = "图片文件 | *.bmp;*.jpg; *.jpeg; *.png; "
			};
			if (dialog.ShowDialog() == true && dialog.FileNames.Length > 0)
			{
				ImageStamp = ((BitmapSource)dialog.FileNames[0].SourceFrom()).ToBitmap();
			}
		}
		//预览任务是否一直执行
		public bool IsRunTask { get; set; } = true;
		//预览图片保存目录
		public string PreviewImageDir { get; set; } = Path.Combine(ConfigHelper.ConfigPathFolder, "PreviewImage\\");

		#region 页面属性设置

		public string TextStamp
		{
			get => textStamp;
			set => SetProperty(ref textStamp, value);
		}

		public Bitmap ImageStamp
		{
			get => imageStamp;
			set => SetProperty(ref imageStamp, value);
		}

		public string StampType
		{
			get => stampType;
			set => SetProperty(ref stampType, value);
		}

		public double Size
		{
			get => size;
			set => base.SetProperty(ref size, value);
		}

		public double Transparency
		{
			get => transparency;
			set => base.SetProperty(ref transparency, value);
		}

		public string Spin
		{
			get => spin;
			set => SetProperty(ref spin, value);
		}

		public string Flip
		{
			get => flip;
			set => SetProperty(ref flip, value);
		}

		public string Position
		{
			get => position;
			set => SetProperty(ref position, value);
		}

		public ImageSource PreviewImage
		{
			get => previewImage;
			set => base.SetProperty(ref previewImage, value);
		}

		/// <summary>
		/// Every property setter routes here. A value whose string form is "otherValue" is dropped
		/// without notification. Any other value is stored and followed by AddStamp("true"), so
		/// each edit queues a fresh preview stamp even when the stored value did not change.
		/// </summary>
		protected override bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
		{
			if (value.ToString() == "otherValue")
			{
				return false;
			}
			bool result = base.SetProperty(ref storage, value, propertyName);

			AddStamp("true");
			return result;
		}

		string textStamp;
		Bitmap imageStamp;
		string stampType = "Text";
		double size = 100;
		double transparency = 100;
		//旋转角度
		string spin = "0";
		//翻转角度
		string flip = "None";
		//位置
		string position = "Center";
		ImageSource previewImage;
		Window m_Window;
		#endregion

		#region 页面按钮

		public ICommand AddStampCommand { get; set; }

		public ICommand SeleteImageCommand { get; set; }

		//要添加水印的文件
		public ItemInfomation[] ItemInfos { get; set; }
		//添加水印对象
		public PdfStamp PdfStampConverter { get; set; } = new PdfStamp();
		//临时水印任务列表
		List<PdfStamp> PreviewTaskList = new List<PdfStamp>();
		//水印任务执行取消
		public CancellationTokenSource AddStampTaskCancel { get; set; } = new CancellationTokenSource();

		object LockObject = new object();
		/// <summary>
		/// Polls every 200 ms, and only the newest request matters: with more than one stamp
		/// queued, the oldest is dropped and the running preview's token is cancelled.
		/// previewingStamps stops the head stamp from being started twice while its task runs. The
		/// task's finally block removes the stamp from both lists so the next one can proceed.
		/// </summary>
		void Run()
		{             
			//用于记录哪些对象已经转换，不再执行
			List<PdfStamp> previewingStamps = new List<PdfStamp>();
			while (IsRunTask)
			{
				Thread.Sleep(200);

				PdfStamp newPdfStamp = null;
				ItemInfomation newItemInfo = null;
				lock (LockObject)
				{
					//判断任务中是否有值
					if (PreviewTaskList.Count <= 0 || ItemInfos.Length <= 0)
					{
						continue;
					}

					//如果任务数量超过1个，移除最早的一个
					if (PreviewTaskList.Count > 1)
					{
						PreviewTaskList.RemoveAt(0);
						AddStampTaskCancel.Cancel();
						Thread.Sleep(200);  //避免设置项变化过快，导致资源释放冲突
					}
					// The preview works on ItemInfos[0].Copy(), and the paths and page count below
					// are set on that result rather than on ItemInfos[0].
					newItemInfo = ItemInfos[0].Copy();
					newPdfStamp = PreviewTaskList[0];

					if (previewingStamps.Contains(newPdfStamp))
					{
						continue;
					}
					previewingStamps.Add(newPdfStamp);

					// Each preview gets a fresh token; cancelling it stops this stamp's image
					// rendering and sets its AddStampCancel flag.
					AddStampTaskCancel = new CancellationTokenSource();
					AddStampTaskCancel.Token.Register(() =>
					{
						newPdfStamp.GetAllImageAsyncTaskCancel.Cancel();
						newPdfStamp.AddStampCancel = true;
					});
				}

				if ((newItemInfo != null) && (newPdfStamp != null))
				{
					//获取图片生成目录
					string image = Path.Combine(PreviewImageDir, Path.GetRandomFileName());
					string copypdf = Path.Combine(PreviewImageDir, Path.GetFileName(image) + "_copy.pdf");
					//预览目录不存在就创建
					if (!Directory.Exists(PreviewImageDir))
					{
						Directory.CreateDirectory(PreviewImageDir);
					}
					//将第一页加水印
					if (!string.IsNullOrWhiteSpace(newPdfStamp.TextStampValue) || newPdfStamp.ImageStampValue != null)
					{
						Task.Factory.StartNew(() =>
						{
							try
							{
								// Stamps a temporary "_copy.pdf" limited to one page, then points
								// SourceFilePath at FileConvertPath as it stands after stamping.
								// It rebuilds the page list and renders that output to PNG, then
								// deletes the copy, the stamped output and the image directory.
								if (File.Exists(newItemInfo.SourceFilePath))
								{
									File.Copy(newItemInfo.SourceFilePath, copypdf, true);
									newItemInfo.FileConvertPath = PreviewImageDir;
									newItemInfo.SourceFilePath = copypdf;
									newItemInfo.TotalPages = 1;
									newPdfStamp.InitPageList(newItemInfo, true);
									newPdfStamp.AddStampWithItemInfomation(newItemInfo, true);
									newItemInfo.SourceFilePath = newItemInfo.FileConvertPath;
									newPdfStamp.InitPageList(newItemInfo, true);

									//生成图片并显示
									string imagesDir = newPdfStamp.GetAllImageAsync(newItemInfo, image, PicFormat.PNG, 30, null, 1).Result;
									//UI变量赋值
									SoftUtility.Dispatcher.Invoke(() =>
									{
										// PreviewImage is bound to the UI, so it is set through
										// the dispatcher rather than from this worker thread.
										PreviewImage = imagesDir.SourceFrom();
									});

									if (File.Exists(copypdf))
									{
										File.Delete(copypdf);
									}
									if (File.Exists(newItemInfo.FileConvertPath))
									{
										File.Delete(newItemInfo.FileConvertPath);
									}
                                    if (Directory.Exists(imagesDir))
                                    {
										Directory.Delete(imagesDir,true);
                                    }
								}
							}
							catch (Exception)
							{ }
							finally
							{
								// Runs after success, failure or cancellation alike, so the stamp
								// always leaves both lists and the loop can start the next
								// request.
								lock (LockObject)
								{
									PreviewTaskList.Remove(newPdfStamp);
									previewingStamps.Remove(newPdfStamp);
								}
							}

						}, AddStampTaskCancel.Token);
					}
				}
			}
		}

		/// <summary>
		/// Builds a PdfStamp from the current settings: percentages become factors (Size 150 gives
		/// Zoom 1.5, Transparency 40 gives 0.4), and Spin is parsed into RotateAngle. StampType
		/// decides whether the text or a clone of the image is attached. With "true" the stamp is
		/// only queued for preview. Any other value converts all items with it and closes the
		/// window. A parse exception is swallowed, so nothing is queued or started.
		/// </summary>
		void AddStamp(string isPreview)
		{
			try
			{
				//初始化添加水印对象
				PdfStampConverter = new PdfStamp
				{
					Flip = (WatermarkSettingsFlip)Enum.Parse(typeof(WatermarkSettingsFlip), Flip),
					Location = (WatermarkSettingsLocation)Enum.Parse(typeof(WatermarkSettingsLocation), Position),
					Zoom = (float)Size / 100,
					Transparency = (float)Transparency / 100,
					RotateAngle = (float)Convert.ToDouble(Spin)
				};
				//设置添加属性
				var type = (WaterSettingsType)Enum.Parse(typeof(WaterSettingsType), StampType);
				if (type == WaterSettingsType.文字)
				{
					PdfStampConverter.TextStampValue = TextStamp;
				}
				else if (type == WaterSettingsType.图片)
				{
					PdfStampConverter.ImageStampValue = ImageStamp?.DeepClone();
				}
				//预览执行添加水印任务
				if (isPreview == "true")
				{
					lock (LockObject)
					{
						PreviewTaskList.Add(PdfStampConverter);
					}
				}
				else //执行真正添加水印任务
				{
					// Setting IsRunTask to false ends the Run loop at its next check; cancelling
					// the token stops a preview that may still be rendering.
					IsRunTask = false;  //取消预览线程
					AddStampTaskCancel.Cancel();
					foreach (var itemInfo in ItemInfos)
					{
						itemInfo.Converter = PdfStampConverter;
					}
					FileConvertChannel.Singleton.RunForList(ItemInfos);
					m_Window.Close();
				}
			}
			catch (Exception)
			{ }
		}

		#endregion
	}
}
