/*
 * Loads UserInfo and AdInfo once in Awake. Each starts as a JSON copy of its CommonSetting
 * default, then every public field that has a PlayerPrefs entry named TypeName.fieldName is
 * replaced by the JSON stored there. SaveFields writes named fields back under the same keys and
 * flushes, so load and save share that key format.
 */
using System.Text.Json;
using FENLEVIA.Libraries;
using FENLEVIA.Sdb;
using UnityEngine;

namespace FENLEVIA.Data
{
    // 유저 정보: 저장된 값은 PlayerPrefs 에서, 없으면 CommonSetting 의 기본값에서 불러옵니다.
    public class GameDataManager : Singleton<GameDataManager>
    {
        /// <summary>
        /// IncludeFields is needed because both info types keep their data in public fields, which
        /// System.Text.Json skips by default.
        /// </summary>
        private static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions { IncludeFields = true };

        public UserInfo userInfo;
        public AdInfo adInfo;

        private void Awake()
        {
            var commonSetting = SdbInstance<CommonSetting>.Get();
            userInfo = Load(commonSetting.defaultInfo);
            adInfo = Load(commonSetting.adInfo);
        }

        private static T Load<T>(T defaultInfo)
        {
            // 기본값은 ScriptableObject 와 공유하지 않도록 복사합니다.
            var info = JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(defaultInfo, JsonOptions), JsonOptions);
            foreach (var field in typeof(T).GetFields())
            {
                string key = typeof(T).Name + "." + field.Name;
                if (PlayerPrefs.HasKey(key))
                    field.SetValue(info, JsonSerializer.Deserialize(PlayerPrefs.GetString(key), field.FieldType, JsonOptions));
            }
            return info;
        }

        internal static void SaveFields(object info, string[] fieldNames)
        {
            var type = info.GetType();
            foreach (var fieldName in fieldNames)
            {
                // Each name must be a public field of the runtime type, as in
                // nameof(UserInfo.gems), which is stored under the key "UserInfo.gems".
                var field = type.GetField(fieldName);
                PlayerPrefs.SetString(type.Name + "." + fieldName, JsonSerializer.Serialize(field.GetValue(info), field.FieldType, JsonOptions));
            }
            PlayerPrefs.Save();
        }
    }
}
