/*
 * Editor-created ScriptableObject of shared tuning values: timers, ad and gem rewards, prices,
 * play-count thresholds, push-day intervals, skin sprites and names, a default user record and ad
 * info. It has no logic, and the InfoBox attributes only label groups of fields in the Odin
 * inspector.
 */
using System.Security.Policy;
using FENLEVIA.Data;
using Sirenix.OdinInspector;
using UnityEngine;


[CreateAssetMenu(fileName = "CommonSetting", menuName = "LineBall/CommonSetting", order = 1)]
public class CommonSetting : ScriptableObject
{
    public int continueAvailableTime;
    
    [InfoBox("광고 관련", InfoMessageType.Info)]
    public int adReward;
    public int mpClickReward;
    public int continueGemPrice;
    public int interShowMinimalPlayCount;
    public int interInterval;
    public int rateAppMinimalPlayCount;
    public int mpCoinPacingMin;
    
    [InfoBox("가격 관련", InfoMessageType.Info)]
    public int dicePrice;
    public int[] gems;
    
    [InfoBox("푸쉬관련",InfoMessageType.Info)]
    public int[] localPushDayIntervals;
    public int showReviewCount;
    
    [InfoBox("스킨 관련",InfoMessageType.Info)]
    public Sprite[] skinSprites;
    public string[] skinNames;
    public Sprite diceSprite;
    
    
    [InfoBox("유저 정보 관련",InfoMessageType.Info)]
    public UserInfo defaultInfo;
    public AdInfo adInfo;


    [InfoBox("기타", InfoMessageType.Info)]
    public int loadingPopupDuration;
    public int challengeRewardBaseGems;
}
