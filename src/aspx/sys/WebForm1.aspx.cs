/*
 * Builds a machine code from the first processor's ID and the C: volume serial number, derives a
 * registration code from it with per-character random offsets, and checks a typed code against
 * that result. button1_Click1 reads the machine code into label2, button2_Click1 turns label2's
 * first 24 characters into the code shown in label3, and btn_reg_Click compares textBox1 with
 * label3. Button3_Click only displays the raw hardware values. Outcomes are reported as script
 * alert strings stored in msg.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Management;

namespace health.aspx.sys
{
	/// <summary>
	/// WebForm1 的摘要说明。
	/// </summary>
	public class WebForm1 : System.Web.UI.Page
	{
		protected System.Web.UI.HtmlControls.HtmlForm form1;
		protected System.Web.UI.WebControls.Button btn_reg;
		protected System.Web.UI.WebControls.Button button1;
		protected System.Web.UI.WebControls.Button button2;
		protected System.Web.UI.WebControls.TextBox textBox1;
		protected System.Web.UI.WebControls.Label label1;
		protected System.Web.UI.WebControls.Label label2;
		protected System.Web.UI.WebControls.Label label3;


		protected System.Web.UI.WebControls.Button Button3;
		protected System.Web.UI.WebControls.Label Label6;
		protected System.Web.UI.WebControls.TextBox tb_cpu;
		protected System.Web.UI.WebControls.Label Label4;
		protected System.Web.UI.WebControls.TextBox tb_disk;
		protected System.Web.UI.WebControls.Label Label7;
		protected System.Web.UI.WebControls.TextBox tb_disk_id;
		protected System.Web.UI.WebControls.Label Label5;
		protected System.Web.UI.WebControls.TextBox tb3;

		public string msg="";
		/// <summary>
		/// Indexed directly by a character's code, so each machine-code character must be below
		/// 127; setIntCode leaves index 0 at zero.
		/// </summary>
		public int[] intCode = new int[127]; //包含所有ASCII字符的整形数组
		/// <summary>
		/// Slots 1 to 24 are used and slot 0 stays unused, matching the loops that start at 1.
		/// </summary>
		public int[] intNumber = new int[25]; //用于存储用户机器码前24位字符的ASCII值
		public char[] Charcode = new char[25]; //用于存储用户机器码前24位的字符数组
		protected void Page_Load(object sender, System.EventArgs e)
		{
			// 在此处放置用户代码以初始化页面
			

		}

		#region 获取机器码
		/// <summary>
		/// Returns the ProcessorId of the first Win32_Processor instance, or null when WMI returns
		/// none.
		/// </summary>
		public string getCpu()
		{
			string strCpu=null;
			ManagementClass myCpu = new ManagementClass("win32_Processor");	//实例化命名空间的对象
			ManagementObjectCollection myCpuConnection = myCpu.GetInstances(); //使用GetInstances得到滤定条件的值，返回相应的对象集合。
			foreach (ManagementObject myObject in myCpuConnection)
			{ //遍历集合对象
				strCpu=myObject.Properties["Processorid"].Value.ToString(); 	//获得处理器ID
				break;	//只取第1个ID
			}  
			return strCpu;		//返回CPUID
		}   

		//获取硬盘ID 
		//用到命名空间System.Management;
		public string GetDiskVolumeSerialNumber()
		{ 
			ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");  
			// Reads the volume serial number of logical disk C: only.
			ManagementObject disk = new ManagementObject("win32_logicaldisk.deviceid=\"c:\""); 
			disk.Get();   
			return disk.GetPropertyValue("VolumeSerialNumber").ToString(); 
		} 

		protected void button1_Click1(object sender, System.EventArgs e)
		{
			// Substring below throws if CPU ID plus volume serial is shorter than 24 characters.
			label2.Text = getCpu()+GetDiskVolumeSerialNumber();//获得机器码
			
			string[] str = new string[24];		//存储机器码的每个字符
			for ( int i=0;i<24;i++)
			{
				str[i] = label2.Text.Substring(i,1);  //取机器码中的每一位字符
			}
			label2.Text="";
			Random ran = new Random();
			for ( int i=0;i<24;i++)
			{
				// Draws 24 characters at random with repeats allowed and appends them to whatever
				// tb3 already holds.
				tb3.Text += str[ran.Next(0,24)];
			}
		}  
		#endregion

		#region 设置验证码
		public void setIntCode()						//定义密匙位置
		{
			// A new Random on each call gives a fresh key table for every encryption.
			Random ran = new Random();
			//设置由0-9（intCode[0]除外）组成的，用于和字符ASCII码相加结果只能是数字或者字母的数组，没有硬性要求
			for (int i=1;i<intCode.Length;i++)						//intCode用ASCII码绑定0-z
			{
				// Next(0, 9) yields 0 to 8, so each character is shifted by at most 8.
				intCode[i] = ran.Next(0, 9);		//用随机数来确定intCode的值	
			}
		}
		#endregion
		
		#region 加密
		protected void button2_Click1(object sender, System.EventArgs e)            //加密
		{
			if (label2.Text != "")						//如果机器码不为空，执行下面语句，把机器码中的字符ASCII码存储到Charcode数组中
			{
				setIntCode();
				for (int i=1;i<Charcode.Length;i++)
				{
					Charcode[i] = Convert.ToChar(label2.Text.Substring(i-1,1));		//从机器码字符中提取前24位字符并存储的新数组，为计算做准备
				}
				
				for (int i=1;i<intNumber.Length;i++)
				{
					// For example 'A' (65) with key 3 gives 68, which becomes 'D'.
					intNumber[i] = intCode[Convert.ToInt32(Charcode[i])]+Convert.ToInt32(Charcode[i]);	//将获得的字符ASCII码和密匙值相加，获得“密文”
				}
				
				label3.Text = null;
				for (int i=1;i<intNumber.Length;i++)
				{
					if (intNumber[i] >= 48 && intNumber[i] <= 57)							//将ASCII码为48-57之间的值转换为相应的字符（数字）
					{
						label3.Text = label3.Text+Convert.ToChar(intNumber[i]).ToString();
					}else if (intNumber[i]>=65 && intNumber[i] <= 90)						//将ASCII码为65-90之间的值转换为相应的字符（字母）
					{
						label3.Text = label3.Text+Convert.ToChar(intNumber[i]).ToString();
					}else if (intNumber[i]>=97 && intNumber[i] <= 122)						//将ASCII码为97-122之间的值转换为相应的字符（字母）
					{
						label3.Text = label3.Text+Convert.ToChar(intNumber[i]).ToString();
					}else if (intNumber[i]>122)											//对于超过上述几种情况中的任何一种都将超过英文字母的ASCII码值的情况，将其转换为0-9之间的字符
					{
						label3.Text = label3.Text+Convert.ToChar(intNumber[i]-10).ToString();
					}else
					{
						label3.Text = label3.Text+Convert.ToChar(intNumber[i]-9).ToString();	
					}
				}
			}else  msg="alert('请选生成机器码')";
		}
		#endregion
		
		
		#region 验证密钥匹配
		protected void btn_reg_Click(object sender, System.EventArgs e)						//验证输入的密匙和加密结果是否匹配
		{
			if (label3.Text != "")
			{
				// Only trailing whitespace is trimmed and the comparison is case-sensitive.
				if (textBox1.Text.TrimEnd().Equals(label3.Text.TrimEnd()))
				{
					msg="alert('注册成功')";
				}else
				{
					msg="alert('注册码输入错误')";
				}
			}else 
			{
				msg="alert('请生成注册码')";
			}
		}
		#endregion
		
		#region 获取硬盘ID
		private string getdiskid()
		{
			string diskId="";
			ManagementClass cimobject=new ManagementClass("Win32_DiskDrive");
			ManagementObjectCollection moc=cimobject.GetInstances();
			foreach(ManagementObject mo in moc)
			{
				// Takes the Model of the first Win32_DiskDrive, leaving "" when there are none.
				diskId=(string)mo.Properties["Model"].Value;
				break;
			}
			return diskId;
		}
		#endregion

		protected void Button3_Click(object sender, System.EventArgs e)
		{
			tb_cpu.Text=getCpu();
			tb_disk.Text=GetDiskVolumeSerialNumber();
			tb_disk_id.Text=getdiskid();
		}
	}
}
