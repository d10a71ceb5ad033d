public static class GPGSIds
{
    public const string achievement_mastered_elevator_upgrade_100 = "ACHIEVEMENT_ID_MASTERED_ELEVATOR_UPGRADE_100";
    public const string achievement_mastered_elevator_upgrade_200 = "ACHIEVEMENT_ID_MASTERED_ELEVATOR_UPGRADE_200";
    public const string achievement_mastered_elevator_upgrade_400 = "ACHIEVEMENT_ID_MASTERED_ELEVATOR_UPGRADE_400";
    public const string achievement_mastered_elevator_upgrade_800 = "ACHIEVEMENT_ID_MASTERED_ELEVATOR_UPGRADE_800";
    public const string achievement_mastered_elevator_upgrade_1000 = "ACHIEVEMENT_ID_MASTERED_ELEVATOR_UPGRADE_1000";
}
