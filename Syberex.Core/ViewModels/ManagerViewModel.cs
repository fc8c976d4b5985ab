/*
 * Supplies the fixed text for the manager's message screen: a header, a long body, and the
 * manager's title and name, all assigned once in InitAsync. Each property raises PropertyChanged
 * when set, so bound views show the text as soon as InitAsync has run.
 */
using Peltetix.Cross.Core.Contracts;
using MvvmCross.Core.ViewModels;
using System.Threading.Tasks;
using Torrorex.Shared.Helpers;

namespace Syberex.Core.ViewModels
{
    public class ManagerViewModel : ViewModelBase, IPeltetixCloseable
    {
        private string _header;
        private string _content;
        private string _managerTitle;
        private string _managerName;

        public ManagerViewModel()
        {

        }

        /// <summary>
        /// The setter raises PropertyChanged on every assignment, even when the value is unchanged.
        /// The other three properties behave the same way.
        /// </summary>
        public string Header
        {
            get { return _header; }
            set
            {
                _header = value;
                RaisePropertyChanged(() => Header);
            }
        }
        public string ManagerTitle
        {
            get { return _managerTitle; }
            set
            {
                _managerTitle = value;
                RaisePropertyChanged(() => ManagerTitle);
            }
        }
        public string ManagerName
        {
            get { return _managerName; }
            set
            {
                _managerName = value;
                RaisePropertyChanged(() => ManagerName);
            }
        }
        public string Content
        {
            get { return _content; }
            set
            {
                _content = value;
                RaisePropertyChanged(() => Content);
            }
        }

        /// <summary>
        /// No asynchronous work happens here. The four properties are assigned synchronously, and
        /// Task.FromResult(0) returns an already completed task to satisfy the Task return type.
        /// </summary>
        protected override Task InitAsync()
        {
            Header = "باسمه تعالی";
            // The verbatim @ string keeps its embedded line breaks, so each paragraph reaches the
            // view on its own line. The whole body is passed through ApplyPersianYeKe before being
            // stored in Content.
            Content = @"عزاداري بر مصائب اهل بيتِ پيامبر اکرم (عليهم‌السلام) از سنت‌هايي است که عموم شيعيان در تمامي اعصار و ادوار تاريخي در تمامي نقاط عالم بر آن اهتمامي وافر داشته و در پرتو آن به معرفت افزايي و رشد معنويات و روحيات خود و ديگران پرداخته‌اند.
در اين ميان نقش واعظان، بيان احکام دين، مباني اسلام و ارشاد مستمعين بوده و مرثيه‌سرايان با استفاده از اشعاري وزين ضمن گرياندن مخاطبان به ايجاد حالات شور و شوق ديني و افزايش محبت بيشتر نسبت به خاندان وحي، مي‌پرداختند. شايد بتوان گفت اولين شهيد خاندان رسالت که به صورت علني به شهادت رسيد و هيچ تاريخ‌نگاري در کشتن فجيعانه او و يارانش شکي ندارد، حضرت اباعبدالله‌الحسين (عليه‌السلام) است که با عزت و افتخار قيام و با لبان تشنه در روز عاشورا به درجه شهادت نائل آمد، و اولين مرثيه سراي او خواهر گران قدرش حضرت زينب، (عليها السلام) که پس از شهادت امام در کنار نعش بي‌سر آن امام همام ناله‌ها برآورد که يا رسول‌الله اين کشته فتاده به هامون حسين توست... و ناله‌اي ديگر رو به سوي آسمان، «خداوندا اين شهيد را از آل محمد قبول ...» و ناله‌اي جان‌سوز خطاب به حسين (عليه‌السلام): «ميرم و مي‌گذارمت اي پاره پاره تن به خدا مي‌سپارمت».
مرثيه سرايان امروز بايستي با تاسي به مرام اولين مرثيه سراي تاريخ، به بيان واقعيات آن قيام بي‌دليل بپردازند و از هرگونه تحريف بپرهيزند، محتواي اشعار بايستي از متانت، دقت و اعتبار تاريخي برخوردار و از سخنان سست، بي مدرک، کذب و جعليات به شدت بپرهيزند. وظيفه سنگين مرثيه سرايان ايجاب مي‌کند با خلوص نيت و مناعت طبع، شجاعانه به شرائط مکان و زمان توجه داشته باشد و رسالت اجتماعي و تعهد شيعي خود را به اثبات برساند و اشعارشان داراي پيام و در راستاي حفظ ارزشهاي ديني و ادامه خون شهيدان والامقام باشد.
بايد توجه داشت مرثيه سرايي و مداحي ائمه اطهار بايد به نشر مبادي ديني و احياي حقايق ايمان و زنده کردن دل‌ها و جان‌ها و جاري کردن روح حماسه در جامعه ديني کمک کند و ياري رسان حرکت فکري و عملي ائمه طاهرين (عليهم‌السلام) باشد.
نرم افزار حاضر سعي بر معرفي شخصيت‌هاي خاص و يا تأييد بر همه عملکرد افراد نداشته بلکه اهتمام ترويج مرثيه سرايي و مداحي در جامعه اسلامي دارد.
موسسه فرهنگي هنري نمونه ضمن احترام به تمام خادمان اهل بيت‌ (عليهم‌السلام) با ارائه اين نرم افزار سعي دارد، جوانان عزيز را با سبک‌هاي مرثيه سرايي با استفاده از آثار ماندگار مرثيه سرايان آشنا نمايد.
اين اثر را به پيشگاه شهداي والامقام مرثيه‌سرا که با آوايشان دلها را واله و شيفته خاندان رسالت مي‌کردند و در پايان نيز جان خود را در راه اعتلاي مکتب تشيع تقديم داشتند، اهداء مي‌نمائيم
".ApplyPersianYeKe();

            // Unlike Content, the title and name are stored exactly as written and do not pass
            // through ApplyPersianYeKe.
            ManagerTitle = "مدیر عامل موسسه فرهنگی هنری نمونه";
            ManagerName = "محمد نمونه";
            return Task.FromResult(0);
        }
    }
}
